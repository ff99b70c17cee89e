/*
 * Wraps a special offer as an in-app shop item that is never locked, built from the offer and its
 * store product info. It reports the offer's in-app id and localized price. A completed purchase
 * marks the offer purchased and sends analytics. Granting hands the offer's coins and bucks to the
 * injected rewarder, and rollback spends those same two amounts from the injected wallet.
 */
using System;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Configuration;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Prefabs;
using GalraLio.MyGym.Core.Resources;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityEngine.Purchasing;
using GalraLio.Utils;
using Object = System.Object;


namespace GalraLio.MyGym.Logic.Shop.Items
{
    public class OfferShopItem : InAppItem
    {
        [Inject]
        public IRewarder Rewarder { get; set; }
        
        [Inject]
        public IWallet Wallet { get; set; }

        /// <summary>
        /// Store-side data for the offer's in-app id, passed in by SpecialOffer.ShopItem only when
        /// the store returned it; here it supplies just the localized price string.
        /// </summary>
        private readonly ProductInfo product;
        private readonly SpecialOffer offer;

        public override ShopItemType Type => ShopItemType.Bank;
        public override string Category => "Offer";

        public OfferShopItem(SpecialOffer offer, ProductInfo product)
        {
            this.product = product;
            this.offer = offer;
        }

        public override Lock GetLock()
        {
            return new NoLock();
        }       
        
        public override string InAppId => offer.InAppId;
        public string LocalizedPrice => product.metaData.localizedPriceString;

        /// <summary>
        /// Grants coins and bucks as two separate currency rewards, with both effect positions
        /// empty so no particles or explosion are placed.
        /// </summary>
        public override void GiveToPlayer(bool silently = true)
        {
            Rewarder.GiveReward(new RewardOptions
            {
                Reward = new CurrencyReward(offer.Info.Content.Coins.Of<Coins>()),
                Particles = OptionalPosition.Empty,
                Explosion = OptionalPosition.Empty
            });

            Rewarder.GiveReward(new RewardOptions
            {
                Reward = new CurrencyReward(offer.Info.Content.Bucks.Of<FitBucks>()),
                Particles = OptionalPosition.Empty,
                Explosion = OptionalPosition.Empty
            });
        }

        /// <summary>
        /// Reverses GiveToPlayer by spending the same coin and buck amounts from the wallet.
        /// </summary>
        public override void Rollback()
        {
            Wallet.Spend(new Coins(offer.Info.Content.Coins));
            Wallet.Spend(new FitBucks(offer.Info.Content.Bucks));
        }

        /// <summary>
        /// The offer is marked purchased before any analytics, so its state becomes Purchased and
        /// OfferComplete fires first. Inside this method, product means the purchased store Product
        /// parameter, which hides the ProductInfo field.
        /// </summary>
        public override void OnItemBought(Product product)
        {
            offer.Purchase();
            Analytics.BusinessEvent
            (
                product.metadata.isoCurrencyCode,
                product.metadata.localizedPrice,
                new MoneyInfo("SpecialOffer", InAppId),
                "Shop",
                product.receipt,
                product.transactionID
            );

            Analytics.GameEvent("In-app Purchase", 
                new GameEventParam("Purchase Id", offer.InAppId),
                new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam("Coins Amount", offer.Info.Content.Coins),
                new GameEventParam("FitBucks Amount", offer.Info.Content.Bucks)
            );
        }
    }
}
