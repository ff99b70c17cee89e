#if !JAPAN_AS_USSR && !UNITY_TVOS && (!UNITY_WEBGL || YANDEX_GAMES)
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using UnityEngine.Networking;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Shared;
using GalraLio.MyGym.Core.Network.Requests.Admin;
using GalraLio.MyGym.Core.Social;
using System.Collections.Generic;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Network
{
    [Implements(typeof(IServerApi))]
    public class ServerApi : IServerApi
    {
        [Inject("Global")]
        public ICoroutineProvider CoroutineProvider { get; set; }
        [Inject]
        public LocallySavedData LocallySavedData { get; set; }
        [Inject]
        public NetworkSettings NetworkSettings { get; set; }
        [Inject]
        public Session Session { get; set; }
        [Inject]
        public XNetworkCore NetworkCore { get; set; }
        [Inject]
        public IModalConfirmWindow ModalConfirmWindow { get; set; }

        public bool Offline { get; set; } = false;
        public bool isNewClientId { get; set; }

        public string ProfileId => LocallySavedData.ProfileId;

        [PostConstruct]
        public void Awake()
        {
            SetDefaults();
            Session.Controller = this;
        }

        public async Task<ApiResponse<GenericResponseStatus>> PostFriends(SocialNetworkType type, List<string> friendIds)
        {
            return await NetworkCore.SendAsync(new PostFriendsRequest(friendIds, type));
        }

        public async Task<ApiResponse<GenericResponseStatus>> RevokePrivateDataCollectingConsent()
        {
            return await NetworkCore.SendAsync(new RevokeConsentRequest());
        }

        public async Task<ApiResponse<GenericResponseStatus>> DeleteAccount()
        {
            return await NetworkCore.SendAsync(new DeleteAccountRequest());
        }

        public async Task<ApiResponse<SendFriendsStatus, PostFriendsResponseData>> SendFriends(UserSocialInfo info)
        {
            return await NetworkCore.SendAsync(new SendFriendsRequest(info));
        }

        public async Task<ApiResponse<GetLeaderboardStatus, LeaderboardResponseData>> GetLeaderboardAsync(int index, bool friendsOnly, string id)
        {
            return await NetworkCore.SendAsync(new GetLeaderboardRequest(index, friendsOnly, id));
        }

        public async Task<ApiResponse<GenericResponseStatus, PossibleFriendsResponseData>> GetPossibleFriendsAsync()
        {
            return await NetworkCore.SendAsync(new GetPossibleFriendsRequest());
        }

        public async Task<ApiResponse<GenericResponseStatus>> FollowAsync(string followeeId)
        {
            return await NetworkCore.SendAsync(new FollowRequest(followeeId));
        }

        public async Task<ApiResponse<GenericResponseStatus>> UnfollowAsync(string followeeId)
        {
            return await NetworkCore.SendAsync(new UnfollowRequest(followeeId));
        }

        public async Task<ApiResponse<GenericResponseStatus, LikesResponseData>> GetLikesAsync(string profile)
        {
            return await NetworkCore.SendAsync(new GetLikesRequest(profile));
        }

        public async Task<ApiResponse<GenericResponseStatus, LikesResponseData>> LikeAsync(string profile)
        {
            return await NetworkCore.SendAsync(new PostLikeRequest(profile));
        }

        public async Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetAllMessages(DateTime time)
        {
            return await NetworkCore.SendAsync(new AllMessagesRequest(time));
        }

        public async Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetPublicMessages(DateTime time, string pid)
        {
            return await NetworkCore.SendAsync(new PublicMessagesRequest(time, pid));
        }

        public async Task<ApiResponse<GenericResponseStatus>> AskForHelpAsync(int eid)
        {
            return await NetworkCore.SendAsync(new AksForHelpRequest(eid));

        }

        public async Task<ApiResponse<GenericNetworkStatus, BootData>> BootAsync(float connectTimeout, float timeout)
        {
            return await NetworkCore.SendAsync(new BootRequest(connectTimeout, timeout));
        }

        public async Task<ApiResponse<GenericResponseStatus>> ProvideHelpAsync(string friendId, int equipId)
        {
            return await NetworkCore.SendAsync(new HelpFixEquipmentRequest(friendId, equipId));

        }

        public async Task<ApiResponse<GenericResponseStatus>> RemoveMessageAsync(string messageId)
        {
            return await NetworkCore.SendAsync(new RemoveMessageRequest(messageId));
        }

        public async Task<ApiResponse<SendProfileDataStatus>> PostProfileAsync(string packedSave)
        {
            return await NetworkCore.SendAsync(new PostProfileRequest(packedSave));
        }

        public async Task<ApiResponse<GetProfileDataStatus, GetProfileResponseData>> GetProfileAsync()
        {
            return await NetworkCore.SendAsync(new GetProfileRequest());
        }

        public async Task<ApiResponse<GenericResponseStatus, GetSocialStatusResponseData>> GetSocialStatus(SocialNetworkType network, string id, bool detailedResponse = false)
        {
            return await NetworkCore.SendAsync(new GetSocialStatusRequest(network, id, detailedResponse));
        }

        public async Task<ApiResponse<GenericResponseStatus>> LinkSocialNetworkAsync(SocialNetworkType network, string id, string name)
        {
            return await NetworkCore.SendAsync(new LinkSocialNetworkRequest(network, id, name));
        }

        public async Task<ApiResponse<GenericResponseStatus>> RelinkSocialNetworkAsync(SocialNetworkType network, string id)
        {
            return await NetworkCore.SendAsync(new RelinkSocialNetworkRequest(network, id));
        }

        public async Task<ApiResponse<GenericResponseStatus>> RestoreAccountFromSocialNetworkAsync(SocialNetworkType network, string id)
        {
            return await NetworkCore.SendAsync(new RestoreSocialNetworkRequest(network, id));
        }

        public async Task<ApiResponse<GenericResponseStatus, GetClientIdResponseData>> GetCidAsync(string pid, string key)
        {
            return await NetworkCore.SendAsync(new GetClientIdRequest(pid, key));
        }

        public async Task<(GetFriendsStatus, FriendInfo[])> GetFriendsAsync(bool silentErrors = true)
        {
            var response = await NetworkCore.SendAsync(new GetFriendsRequest());
            if (response.IsOk == false)
            {
                await ReportErrorAsync(response.ErrorCode, Loc.Get("CannotGetFriends"), false, silentErrors);
                return ((GetFriendsStatus)response.ErrorCode, null); 
            }
            return (response.Status, response.Result.friends);
        }

        public async Task<ApiResponse<DownloadFriendSaveStatus, byte[]>> GetFriendsSave(string friendProfileId)
        {
            return await NetworkCore.SendAsync(new GetFriendsProfileRequest(friendProfileId));
        }

        public async Task<ApiResponse<GenericResponseStatus>> LinkSocialNetworkAsync(LinkSocialNetworkAction action, SocialNetworkType socialSocialNetwork)
        {

            return await NetworkCore.SendAsync(new PostLinkRequest(action, socialSocialNetwork));
        }

        private void SetDefaults()
        {
            Session.Logout();
            isNewClientId = true;

        }

        private void ReportGenericError(GenericNetworkStatus status, string customMessage, Action onContinue, Action onRetry = null)
        {
        }

        private void ReportError<TStatus>(TStatus status, string customMessage, Action onContinue, Action onRetry = null)
            where TStatus : struct, IConvertible
        {
            int convertedStatus = Convert.ToInt32(status);
            if (convertedStatus <= 0)
            {
                ReportGenericError((GenericNetworkStatus)convertedStatus, customMessage, onContinue, onRetry);
                return;
            }
            string title = Loc.Get(string.Format("{0}{1}Header",
                typeof(TStatus).Name,
                status));
            string message = Loc.Get(
                string.Format("{0}{1}Message", typeof(TStatus).Name, status),
                customMessage);
            if (onRetry != null)
            {
                ModalConfirmWindow.QueueModalConfirmMessage(
                   title,
                   message,
                   onContinue,
                   Loc.Get("idContinue"),
                   onRetry,
                   Loc.Get("idRetry"),
                   GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
            }
            else
            {
                ModalConfirmWindow.QueueModalConfirmMessage(
                    title,
                    message,
                    onContinue,
                    Loc.Get("idContinue"),
                    null,
                    "Cancel",
                    GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
            }
        }

        private Task<bool> ReportErrorAsync<TStatus>(TStatus status, string customMessage, bool showRetry = false, bool silent = false)
            where TStatus : struct, IConvertible
        {
            if (silent)
                return Task.FromResult(false); // always continue
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            ReportError(status, customMessage,
                () => tcs.SetResult(true),
                showRetry ? new Action(() => tcs.SetResult(false)) : null);
            return tcs.Task;
        }

        public async Task<PurchaseVerificationStatus> PurchaseVerificationAsync(string receipt)
        {
            var response = await NetworkCore.SendAsync(new InAppVerifyRequest(receipt));
            if (response.HasGenericErrors)
            {
                await ReportErrorAsync(response.GenericStatus, Loc.Get("PurchaseVerificationStatusCannotPerformVerification"));
            }
            return response.Status;
        }
    }
}
#endif
