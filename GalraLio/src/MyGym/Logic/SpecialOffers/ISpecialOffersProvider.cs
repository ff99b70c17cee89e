/*
 * Source of special offers: whether any are available, pending offer types to fetch, offers
 * filtered by one or more types, and shop items.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
	public interface ISpecialOffersProvider
	{
		bool AnyAvailable { get; }
		List<OfferType> FetchPendingOffers();
		List<SpecialOffer> GetAvailableOffersByType(params OfferType[] types);
		List<OfferShopItem> ShopItems { get; }
	}
}
