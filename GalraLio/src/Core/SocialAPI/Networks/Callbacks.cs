/*
 * Callback signatures for social network operations, each passing the NetworkType that raised it
 * with a login result, a friend list outcome and users, or an avatar Texture2D.
 */
using UnityEngine;

namespace Core.SocialAPI.Networks
{
	public delegate void OnLoginComplete(NetworkType network, LoginResult result);

	public delegate void OnLoginStateChanged(NetworkType network, LoginResult result);

	public delegate void OnGetFriendsComplete(NetworkType network, bool success, UserData[] users);

	public delegate void OnGetFriendAvatarImageComplete(NetworkType network, Texture2D image);
}
