/*
 * Has one member, RewardedVideo.
 */
namespace GalraLio.MyGym.Data
{
	public enum UserActivityType
	{
		RewardedVideo
	}
}
