/*
 * Implements the offer provider with no offers: nothing is available, and every list member
 * returns a new empty list on each call.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOffersStub : ISpecialOffersProvider
    {
        public bool AnyAvailable => false;
    
        public List<OfferType> FetchPendingOffers() => new List<OfferType>();
        public List<SpecialOffer> GetAvailableOffersByType(params OfferType[] types) => new List<SpecialOffer>();
        public List<OfferShopItem> ShopItems => new List<OfferShopItem>();
    }
}
