/*
 * Reports whether any offer is available, fetches the pending offer types, filters available
 * offers by one or more types, and lists the offer shop items.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Offers;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public interface IOffersProvider
    {
        bool AnyAvailable { get; }

        List<OfferType> FetchPendingOffers();
        List<IOffer> GetAvailableOffersByType(params OfferType[] types);
        
        List<OfferShopItem> ShopItems { get; }
    }
}
