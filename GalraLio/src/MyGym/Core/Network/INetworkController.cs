/*
 * Declares the server-facing contract in two styles. Startup login and sync, friend save download
 * and sending friend lists report back through a delegate from the Shared namespace that receives
 * a status enum, and each takes a silentErrors flag. Purchases, friends, leaderboards, follows,
 * likes, messages and help requests return Tasks. Most of those Tasks wrap an ApiResponse that
 * pairs a status enum with optional response data.
 */
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.Network.Shared;
using System;

namespace GalraLio.MyGym.Core.Network
{
	/// <summary>
	/// Handles data exchange with the server and addresses
	/// only one-time jobs such as save game upload/download,
	/// player's profile data reporting or friend requests.
	/// </summary>
	public interface INetworkController
	{
		string profileId { get; }

		bool QuickInit ();

		/// <summary>
		/// Signs up user with the server and syncs player's
		/// save game at startup. Implies that save game containes
		/// actual player's save game to be used.
		/// </summary>
		void StartupLoginAndSync (string saveGameFileName, bool silentErrors, OnStartupSyncComplete onComplete);

		NetworkFileTimeStamps downloadedFileTimeStamps { get; }

		System.Threading.Tasks.Task<PurchaseVerificationStatus> PurchaseVerificationAsync (string receipt);

		/// <summary>
		/// Returns a tuple so that the status, networks and friends all arrive from one awaited
		/// call.
		/// </summary>
		System.Threading.Tasks.Task<(GetFriendsStatus status, NetworkInfo[] networks, FriendInfo[] friends)> GetFriendsAsync (
			bool silentErrors);

		void DownloadFriendSaveFromServer (string profileId, string friendSaveGameFileName,
			bool silentErrors, OnDownloadFriendSaveComplete onComplete);

		void SendFriends (string socialNetworkName, string networkUserId, string name, string email, string[] friendIds,
			bool silentErrors, OnSendFriendsComplete onComplete);

		/// <summary>
		/// Takes the same kind of save game file name that StartupLoginAndSync receives.
		/// </summary>
		void StartInGameJobs (string saveGameFileName);

		void CancelAllInGameOperations ();

		void NotifySaveGameUpdated (bool forceImmediateUpdate);

		void SetSaveMetaData (int level, int experience);

		void OnApplicationPause (bool pauseStatus);

		/// <summary>
		/// Unlike the callback methods and GetFriendsAsync, the calls from here down take no
		/// silentErrors flag.
		/// </summary>
		System.Threading.Tasks.Task<ApiResponse<GenericResponseStatus, PossibleFriendsResponseData>> GetPossibleFriendsAsync ();
		/// <summary>
		/// The leaderboard status uses its own enum rather than GenericResponseStatus.
		/// </summary>
		System.Threading.Tasks.Task<ApiResponse<GetLeaderboardStatus, LeaderboardResponseData>> GetLeaderboardAsync (int index, bool friendsOnly);

		System.Threading.Tasks.Task<ApiResponse<GenericResponseStatus>> FollowAsync (string pid);
		System.Threading.Tasks.Task<ApiResponse<GenericResponseStatus>> UnfollowAsync (string pid);

		System.Threading.Tasks.Task<ApiResponse<GenericResponseStatus, LikesResponseData>> GetLikesAsync (string profile);
		System.Threading.Tasks.Task<ApiResponse<GenericResponseStatus, LikesResponseData>> LikeAsync (string profile);
		/// <summary>
		/// GetAllMessages and GetPublicMessages lack the Async suffix, but they still return Tasks
		/// and must be awaited.
		/// </summary>
		System.Threading.Tasks.Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetAllMessages (DateTime minValue);
		System.Threading.Tasks.Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetPublicMessages (DateTime minValue,string pid);
		System.Threading.Tasks.Task<ApiResponse<GenericResponseStatus>> AskForHelpAsync (int eid);
		/// <summary>
		/// Pairs a friend id with an equipment id, while AskForHelpAsync takes only an integer id.
		/// </summary>
		System.Threading.Tasks.Task<ApiResponse<GenericResponseStatus>> ProvideHelpAsync (string friendId, int equipId);
		System.Threading.Tasks.Task<ApiResponse<GenericResponseStatus>> RemoveMessageAsync (string messageId);
	}
}
