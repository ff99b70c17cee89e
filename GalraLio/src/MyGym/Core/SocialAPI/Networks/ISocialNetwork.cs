namespace GalraLio.MyGym.Core.SocialAPI.Networks
{
	/// <summary>
	/// One social network the player can sign in to, as ISocialManager gives it: its login state,
	/// the player's own account data, friends, avatars and sharing.
	/// </summary>
	public interface ISocialNetwork
	{
		/// <summary>Where the player connected this network from.</summary>
		ConnectionSource connectionSource { get; }

		NetworkState GetNetworkState();

		/// <summary>The signed-in player's own account, or null when not signed in.</summary>
		UserData GetSelfUserData();

		void GetFriends(OnGetFriendsComplete callback);

		void GetAvatarPicture(string userId, OnGetFriendAvatarImageComplete callback);

		void Share(SocialPost post);
	}

	/// <summary>
	/// An account on a social network: its id, display name and e-mail (empty when not shared).
	/// </summary>
	public class UserData
	{
		public string userID;
		public string name;
		public string email = string.Empty;
	}
}
