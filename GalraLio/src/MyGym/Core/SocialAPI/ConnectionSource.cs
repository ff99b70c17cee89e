/*
 * Three connection sources, with Automatic as the zero default.
 */
namespace GalraLio.MyGym.Core.SocialAPI
{
	public enum ConnectionSource
	{
		Automatic,
		FriendList,
		Settings
	}
}
