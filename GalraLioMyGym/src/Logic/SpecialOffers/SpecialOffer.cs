/*
 * A concrete special offer built from one SpecialOfferInfo. Its settings come straight from the
 * info, while prices and purchasable items are looked up in the injected IAP store each time they
 * are read. UpdateInfo swaps in newer info but keeps trigger progress, and Save packs the info and
 * current state for persistence.
 */
using System.Linq;
using GalraLio.MyGym.Core.IAP;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Common.Triggers;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Offers;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOffer : SpecialOfferBase, IOffer
    {
        private SpecialOfferInfo info;

        public SpecialOfferInfo Info {
            get { return info; }
        }

        public override string Id { get { return info.Id; } }
        public override OfferType Type { get { return info.Type; } }
        public override string MaxVersion { get { return info.MaxVersion; } }
        public override string MinVersion { get { return info.MinVersion; } }
        public override Trigger Limit {get { return info.Limit; }}
        public override List<Trigger> Conditions {get { return info.Conditions; }}
        
        public string ViewId {
            get { return info.ViewId; }
        }
        
        public string OldLocalizedPriceString {
            get { return ProductMetadata?.localizedPriceString ?? string.Empty; }
        }
        
        public decimal OldLocalizedPrice {
            get { return ProductMetadata?.localizedPrice ?? decimal.Zero; }
        }
        
        /// <summary>
        /// Returns null when the store has no product for OldPriceId, which the two old-price
        /// getters turn into an empty string and zero.
        /// </summary>
        private ProductMetadata ProductMetadata {
            get
            {
                ProductInfo productInfo;
                return IapStore.GetProductInfo(info.OldPriceId, out productInfo)
                        ? productInfo.metaData
                        : null;
            }
        }

        public SpecialOfferContent[] Contents
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Id))
                {
                    Debug.Log($"Contents before accessing (id = {Id}): {info.Contents}");
                }

                return info.Contents;
            }
        }

        public SpecialOfferContent Content
        {
            // Null when Contents is empty.
            get { return Contents.FirstOrDefault(); }
        }

        public string[] InAppIds
        {
            get { return info.InAppIds; }
        }

        public IEnumerable<OfferShopItem> ShopItems
        {
            get
            {
                // i advances only for products the store knows, so contents pair with found
                // products in order: with ids a, b, c and b missing, a gets Contents[0] and c gets
                // Contents[1].
                var i = 0;
                foreach (var inAppId in info.InAppIds)
                {
                    if (IapStore.GetProductInfo(inAppId, out var productInfo))
                    {
                        var item = new OfferShopItem(this, productInfo, inAppId, info.Contents[i++]);
                        // Each enumeration builds and injects new items, because the iterator runs
                        // again on every read.
                        Binder.injector.Inject(item, false);
                        yield return item;
                    }
                }
            }
        }

        public OfferShopItem ShopItem
        {
            get { return ShopItems.FirstOrDefault(); }
        }
        
        public SpecialOffer(SpecialOfferInfo info, SpecialOfferState state)
            : base(state)
        {
            this.info = info;
        }

        public void UpdateInfo(SpecialOfferInfo updatedInfo)
        {
            // Progress is copied from the old triggers into the new ones before the info is
            // replaced, so reloading balance data does not restart the conditions or the limit.
            foreach (var condition in updatedInfo.Conditions)
            {
                condition.ImportProgressFrom(info.Conditions);
            }

            updatedInfo.Limit.ImportProgressFrom(new List<Trigger> { info.Limit });

            info = updatedInfo;
        }

        public SpecialOfferSaveData Save()
        {
            return new SpecialOfferSaveData
            {
                OfferInfo = info,
                State = State
            };
        }
    }
}
