/*
 * Lifecycle states of a special offer, with fixed values 0 to 4.
 */
namespace GalraLio.MyGym.Logic.SpecialOffers
{
	public enum SpecialOfferState
	{
		Waiting = 0,
		Activated = 1,
		Purchased = 2,
		Outdated = 3,
		Suspended = 4
	}
}
