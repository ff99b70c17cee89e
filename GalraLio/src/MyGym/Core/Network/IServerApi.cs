/*
 * Asynchronous contract for the game's server calls: purchase checks, social linking, friends,
 * leaderboards, follows, likes, messages, help requests, boot, and profile save upload and
 * download. Most calls return an ApiResponse carrying a status enum and, where there is a payload,
 * a typed data object; GetFriendsAsync returns a tuple instead, and PurchaseVerificationAsync
 * returns a bare status.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Requests.Admin;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.Network.Shared;
using GalraLio.MyGym.Core.SocialAPI;

namespace GalraLio.MyGym.Core.Network
{
	public interface IServerApi
	{
		Task<PurchaseVerificationStatus> PurchaseVerificationAsync(string receipt);
		Task<ApiResponse<GenericResponseStatus>> LinkSocialNetworkAsync(LinkSocialNetworkAction action, NetworkType socialNetwork);
		/// <summary>
		/// silentErrors defaults to true; the tuple carries the status together with the network
		/// info and friend info arrays.
		/// </summary>
		Task<(GetFriendsStatus, NetworkInfo[], FriendInfo[])> GetFriendsAsync(bool silentErrors = true);
		/// <summary>
		/// The friend's save comes back as raw bytes inside the response, not as a parsed object.
		/// </summary>
		Task<ApiResponse<DownloadFriendSaveStatus, byte[]>> GetFriendsSave(string profileId);
		Task<ApiResponse<GenericResponseStatus, PossibleFriendsResponseData>> GetPossibleFriendsAsync();
		Task<ApiResponse<GetLeaderboardStatus, LeaderboardResponseData>> GetLeaderboardAsync(int index, bool friendsOnly, string leaderboardId);
		Task<ApiResponse<GenericResponseStatus>> FollowAsync(string pid);
		Task<ApiResponse<GenericResponseStatus>> UnfollowAsync(string pid);
		Task<ApiResponse<GenericResponseStatus, LikesResponseData>> GetLikesAsync(string profile);
		Task<ApiResponse<GenericResponseStatus, LikesResponseData>> LikeAsync(string profile);
		Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetAllMessages(DateTime minValue);
		Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetPublicMessages(DateTime minValue, string pid);
		Task<ApiResponse<GenericResponseStatus>> AskForHelpAsync(int eid);
		Task<ApiResponse<GenericNetworkStatus, BootData>> BootAsync(float connectTimeout, float timeout);
		Task<ApiResponse<GenericResponseStatus>> ProvideHelpAsync(string friendId, int equipId);
		Task<ApiResponse<GenericResponseStatus>> RemoveMessageAsync(string messageId);
		/// <summary>
		/// The profile goes up as an already packed string, while GetFriendsSave returns bytes.
		/// </summary>
		Task<ApiResponse<SendProfileDataStatus>> PostProfileAsync(string packedSave);
		Task<ApiResponse<GetProfileDataStatus, GetProfileResponseData>> GetProfileAsync();
		Task<ApiResponse<GenericResponseStatus, GetClientIdResponseData>> GetCidAsync(string pid, string key);
		Task<ApiResponse<SendFriendsStatus>> SendFriends(UserSocialInfo info);
	}
}
