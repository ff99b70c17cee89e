/*
 * An offers provider that reports nothing: no offers available, no pending types and no shop
 * items, and each call returns a new empty list.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Offers;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOffersStub : IOffersProvider
    {
        public bool AnyAvailable
        {
            get { return false;}
        }

        public List<OfferType> FetchPendingOffers()
        {
            return new List<OfferType>();
        }

        public List<IOffer> GetAvailableOffersByType(params OfferType[] types)
        {
            return new List<IOffer>();
        }

        public List<OfferShopItem> ShopItems
        {
            get { return new List<OfferShopItem>(); }
        }
    }
}
