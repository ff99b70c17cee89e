/*
 * Offer categories with fixed values: generic, promo and season.
 */
namespace GalraLio.MyGym.Logic.SpecialOffers
{
	public enum OfferType
	{
		Generic = 0,
		Promo = 1,
		Season = 2
	}
}
