/*
 * Declares the asynchronous server calls the game makes: boot, profile upload and download,
 * purchase verification, social network linking, friends, leaderboards, likes, follows, messages,
 * help requests and account removal. Most calls return an ApiResponse carrying a call-specific
 * status enum, with a second type argument when the call also returns data.
 * PurchaseVerificationAsync instead returns a bare status, and GetFriendsAsync returns a tuple of
 * status and array.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Requests.Admin;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.Network.Shared;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// Server calls for the game (implemented by ServerApi). Each returns a status enum, and some
    /// also return data, so callers can check the status before reading the data. Offline is set
    /// when the player chose to play without the server.
    /// </summary>
    public interface IServerApi
    {
        /// <summary>
        /// This is the only settable member, so callers can switch the offline state at run time.
        /// </summary>
        bool Offline { get; set; }

        Task<PurchaseVerificationStatus> PurchaseVerificationAsync(string receipt);
        /// <summary>
        /// There are two overloads: one takes a LinkSocialNetworkAction, and the other takes the
        /// network with an explicit id and name.
        /// </summary>
        Task<ApiResponse<GenericResponseStatus>> LinkSocialNetworkAsync(LinkSocialNetworkAction action, SocialNetworkType socialNetwork);
        Task<ApiResponse<GenericResponseStatus>> LinkSocialNetworkAsync(SocialNetworkType network, string id, string name);
        Task<ApiResponse<GenericResponseStatus>> RelinkSocialNetworkAsync(SocialNetworkType network, string id);
        Task<ApiResponse<GenericResponseStatus>> RestoreAccountFromSocialNetworkAsync(SocialNetworkType network, string id);
        /// <summary>
        /// detailedResponse is optional and stays false unless it is passed.
        /// </summary>
        Task<ApiResponse<GenericResponseStatus, GetSocialStatusResponseData>> GetSocialStatus(SocialNetworkType network, string id, bool detailedResponse = false);
        Task<ApiResponse<GenericResponseStatus>> PostFriends(SocialNetworkType type, List<string> friendIds);
        Task<ApiResponse<GenericResponseStatus>> RevokePrivateDataCollectingConsent();
        Task<ApiResponse<GenericResponseStatus>> DeleteAccount();
        /// <summary>
        /// Returns a value tuple rather than an ApiResponse, and silentErrors is true unless it is
        /// passed.
        /// </summary>
        Task<(GetFriendsStatus, FriendInfo[])> GetFriendsAsync(bool silentErrors = true);
        /// <summary>
        /// The friend's save comes back as raw bytes in the data slot of the response.
        /// </summary>
        Task<ApiResponse<DownloadFriendSaveStatus, byte[]>> GetFriendsSave(string profileId);
        Task<ApiResponse<GenericResponseStatus, PossibleFriendsResponseData>> GetPossibleFriendsAsync();
        Task<ApiResponse<GetLeaderboardStatus, LeaderboardResponseData>> GetLeaderboardAsync(int index, bool friendsOnly, string leaderboardId);
        Task<ApiResponse<GenericResponseStatus>> FollowAsync(string pid);
        Task<ApiResponse<GenericResponseStatus>> UnfollowAsync(string pid);
        Task<ApiResponse<GenericResponseStatus, LikesResponseData>> GetLikesAsync(string profile);
        Task<ApiResponse<GenericResponseStatus, LikesResponseData>> LikeAsync(string profile);
        /// <summary>
        /// Both message queries take a DateTime bound, and GetPublicMessages also takes a profile
        /// id.
        /// </summary>
        Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetAllMessages(DateTime minValue);
        Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetPublicMessages(DateTime minValue, string pid);
        Task<ApiResponse<GenericResponseStatus>> AskForHelpAsync(int eid);
        /// <summary>
        /// This is the only call whose status type is GenericNetworkStatus; both timeouts are
        /// floats passed in as given.
        /// </summary>
        Task<ApiResponse<GenericNetworkStatus, BootData>> BootAsync(float connectTimeout, float timeout);
        Task<ApiResponse<GenericResponseStatus>> ProvideHelpAsync(string friendId, int equipId);
        Task<ApiResponse<GenericResponseStatus>> RemoveMessageAsync(string messageId);
        /// <summary>
        /// Takes the save already packed into a string, and its response carries a status with no
        /// data part.
        /// </summary>
        Task<ApiResponse<SendProfileDataStatus>> PostProfileAsync(string packedSave);
        Task<ApiResponse<GetProfileDataStatus, GetProfileResponseData>> GetProfileAsync();
        Task<ApiResponse<GenericResponseStatus, GetClientIdResponseData>> GetCidAsync(string pid, string key);
        Task<ApiResponse<SendFriendsStatus, PostFriendsResponseData>> SendFriends(UserSocialInfo info);
    }
}
