using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    /// <summary>
    /// In-app item for one content of a special offer (SpecialOffer.ShopItems): it grants the
    /// content's coins, FitBucks, event currencies and resources, and marks the offer purchased.
    /// </summary>
    public class OfferShopItem : InAppItem
    {
        [Inject] public IRewarder Rewarder { get; set; }

        [Inject] public CurrencyFactory CurrencyFactory { get; set; }

        private readonly SpecialOffer offer;
        private readonly ProductInfo product;
        private readonly string inAppId;
        private readonly SpecialOfferContent content;

        /// <summary>
        /// The offer is kept by reference, so buying through this item changes the offer's own
        /// state.
        /// </summary>
        public OfferShopItem(SpecialOffer offer, ProductInfo product, string inAppId, SpecialOfferContent content)
        {
            this.offer = offer;
            this.product = product;
            this.inAppId = inAppId;
            this.content = content;
            Name = offer.Id;
        }

        public override ShopItemType Type => ShopItemType.Bank;

        public override string Category => "Offer";

        protected override string PurchaseSource => Category;

        public override string InAppId => inAppId;

        public string LocalizedPriceString => product.metaData?.localizedPriceString ?? string.Empty;

        public override Sprite Icon { get; protected set; }

        /// <summary>
        /// Offers are never locked in the shop; whether they show up is decided by the offer's
        /// state.
        /// </summary>
        public override Lock GetLock()
        {
            return new NoLock();
        }

        /// <summary>
        /// Coins and FitBucks first, then the event currencies; zero amounts are left out.
        /// </summary>
        public override List<ICurrency> Currencies
        {
            get
            {
                var currencies = new List<ICurrency>();
                if (content == null)
                    return currencies;

                if (content.Coins > 0)
                    currencies.Add(new Coins(content.Coins));
                if (content.Bucks > 0)
                    currencies.Add(new FitBucks(content.Bucks));

                if (content.XmasCurrencies != null)
                {
                    foreach (var pair in content.XmasCurrencies.Where(pair => pair.Value > 0))
                    {
                        currencies.Add(CurrencyFactory.Create(pair.Key, pair.Value));
                    }
                }

                return currencies;
            }
        }

        public override Dictionary<StorableType, int> Resources =>
            content?.Resources == null ? null : new Dictionary<StorableType, int>(content.Resources);

        public override List<string> SaveRewards()
        {
            var rewards = new List<string>();
            foreach (var currency in Currencies)
            {
                rewards.Add(Rewarder.SaveDelayReward(new CurrencyReward(currency)));
            }

            if (Resources != null)
            {
                foreach (var resource in Resources.Where(pair => pair.Value > 0))
                {
                    rewards.Add(Rewarder.SaveDelayReward(new ResourcesReward(resource.Key, resource.Value)));
                }
            }

            return rewards;
        }

        /// <summary>
        /// Takes back the granted currencies from the wallet.
        /// </summary>
        public override void Rollback()
        {
            foreach (var currency in Currencies)
            {
                Wallet.Spend(currency);
            }
        }

        /// <summary>
        /// Marks the offer purchased first, so its state changes before the analytics events are
        /// sent.
        /// </summary>
        public override void OnItemBought(Product product)
        {
            offer.Purchase();
            base.OnItemBought(product);

            Analytics.BusinessEvent(product.metadata.isoCurrencyCode,
                product.metadata.localizedPrice,
                new SpendingInfo("SpecialOffer", InAppId),
                "Shop",
                product.receipt,
                product.transactionID);
        }
    }
}
