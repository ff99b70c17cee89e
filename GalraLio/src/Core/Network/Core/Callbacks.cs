/*
 * Callback signatures for asynchronous network operations such as login, friends, profile sync,
 * purchase verification, scores and boot, each reporting a status value and several also passing
 * result data.
 */
namespace Core.Network.Core
{
	using NetworkInfo = SocialAPI.NetworkInfo;

	public delegate void OnLoginComplete(LoginStatus status, LoginData loginData, bool isNewClientID);

	public delegate void OnGetFriendsComplete(GetFriendsStatus status, NetworkInfo[] networks, FriendInfo[] friends);

	public delegate void OnLinkSocialNetworkComplete(LinkSocialNetworkStatus status);

	/// <summary>
	/// The profile download and upload callbacks each pass back a NetworkFileTimeStamps value
	/// alongside their status.
	/// </summary>
	public delegate void OnGetProfileDataComplete(GetProfileDataStatus status, NetworkFileTimeStamps downloadTimeStamps);

	public delegate void OnGetFriendProfileDataComplete(GetProfileDataStatus status);

	public delegate void OnSendProfileDataComplete(SendProfileDataStatus status, NetworkFileTimeStamps uploadTimeStamps);

	public delegate void OnPurchaseVerificationComplete(PurchaseVerificationStatus status);

	public delegate void OnSendFriendsComplete(SendFriendsStatus status);

	/// <summary>
	/// Besides the status, the scores callback receives two arrays of scoreboard entries, one for
	/// the top and one for the local view.
	/// </summary>
	public delegate void OnSendScoresComplete(SendScoresStatus status, ScoreboardPlayerInfo[] top, ScoreboardPlayerInfo[] local);

	public delegate void OnBootComplete(GenericNetworkStatus status);

	public delegate void OnNetworkStatusUpdated(GenericNetworkStatus status);
}
