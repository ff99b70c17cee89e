using UnityEngine;

namespace GalraLio.MyGym.Core.SocialAPI.Networks
{
	/// <summary>
	/// Declares a delegate to be called after a login attempt.
	/// </summary>
	public delegate void OnLoginComplete (NetworkType network, LoginResult result);

	/// <summary>
	/// Declares a delegate to be called after you request to get your friends list.
	/// </summary>
	public delegate void OnGetFriendsComplete (NetworkType network, bool success, UserData[] users);

	/// <summary>
	/// Declares a delegate to be called after you request to get friend's profile image.
	/// </summary>
	public delegate void OnGetFriendAvatarImageComplete (NetworkType network, Texture2D image);
}
