/*
 * Three outcomes for whether a gift can go to a friend.
 */
namespace GalraLio.MyGym.Addons.Xmas.Network
{
	public enum CanGiveGiftStatus
	{
		CanGive,
		AlreadyGivenToday,
		LimitExceeded
	}
}
