/*
 * Offers provider that never has anything to offer: AnyAvailable is false, every query returns an
 * empty list, and the pending-offers sequence yields nothing.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Offers;

namespace GalraLio.MyGym.Logic.SpecialOffers {
    public class SpecialOffersEmptyStub : IOffersProvider {
        public bool AnyAvailable {
            get { return false; }
        }

        public List<OfferType> FetchPendingOffers() {
            return new List<OfferType>();
        }

        public List<IOffer> GetAvailableOffersByType(params OfferType[] types) {
            return new List<IOffer>();
        }

        /// <summary>
        /// A new empty list is built on every read, so adding items to it changes nothing.
        /// </summary>
        public List<OfferShopItem> ShopItems {
            get { return new List<OfferShopItem>(); }
        }

        public IEnumerable<SpecialOffer> GetPendingOffers() {
            yield break;
        }
    }
}
