/*
 * Wraps each server call in a request object, sends it through NetworkCore.SendAsync and hands
 * back the typed ApiResponse, so most public methods are one-line forwards. After injection, Awake
 * logs the Session out and registers this instance as its controller. GetFriendsAsync and
 * PurchaseVerificationAsync also handle failures: they pass the status to ReportErrorAsync. That
 * method turns the callbacks of the modal confirm window into an awaitable task, so the caller
 * resumes only after the player dismisses the dialog. Status codes of zero or below go to
 * ReportGenericError instead of the per-type localized dialog.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Requests.Admin;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.Network.Shared;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Network
{
    [Implements(typeof(IServerApi), InjectionBindingScope.SINGLE_CONTEXT)]
    public class ServerApi : IServerApi
    {
        // PUBLIC PROPERTIES ---------------------------------------------------

        [Inject("Global")]
        public ICoroutineProvider    CoroutineProvider    { get; set; }
        [Inject] public LocallySavedData     LocallySavedData     { get; set; }
        [Inject] public NetworkSettings      NetworkSettings      { get; set; }
        [Inject] public Session              Session              { get; set; }
        [Inject] public XNetworkCore         NetworkCore          { get; set; }
        [Inject] public IModalConfirmWindow  ModalConfirmWindow   { get; set; }

        /// <summary>
        /// SetDefaults sets this to true during Awake; nothing else in this class reads or changes
        /// it.
        /// </summary>
        public bool                          isNewClientId        { get; set; }
                                             
        /// <summary>
        /// Reads LocallySavedData on every access, so it always reflects the currently saved
        /// profile rather than a value cached at construction.
        /// </summary>
        public string                        ProfileId
        {
            get
            {
                return LocallySavedData.ProfileId;
            }
        }

        // PUBLIC METHODS: OVERRIDE/IMPLEMENT ----------------------------------

        [PostConstruct]
        public void Awake()
        {
            // Runs first so the Session is logged out before this instance becomes its controller.
            SetDefaults();

            Session.Controller = this;
        }

        // PUBLIC METHODS ------------------------------------------------------

        public async Task<ApiResponse<SendFriendsStatus>> SendFriends(UserSocialInfo info) => await NetworkCore
            .SendAsync(new PostFriendsRequest(info.Network.ToString(), info.Id, info.Name, info.Email, info.Friends?.ToArray()));
        public async Task<ApiResponse<GetLeaderboardStatus, LeaderboardResponseData>> GetLeaderboardAsync(int index, bool friendsOnly, string id) => await NetworkCore
            .SendAsync(new GetLeaderboardRequest(index,friendsOnly,id));
        public async Task<ApiResponse<GenericResponseStatus, PossibleFriendsResponseData>> GetPossibleFriendsAsync() => await NetworkCore
            .SendAsync(new GetPossibleFriendsRequest());
        public async Task<ApiResponse<GenericResponseStatus>> FollowAsync(string followeeId) => await NetworkCore
            .SendAsync(new FollowRequest(followeeId));
        public async Task<ApiResponse<GenericResponseStatus>> UnfollowAsync(string followeeId) => await NetworkCore
            .SendAsync(new UnfollowRequest(followeeId));
        public async Task<ApiResponse<GenericResponseStatus, LikesResponseData>> GetLikesAsync(string profile) => await NetworkCore
            .SendAsync(new GetLikesRequest(profile));
        public async Task<ApiResponse<GenericResponseStatus,LikesResponseData>> LikeAsync(string profile) => await NetworkCore
            .SendAsync(new PostLikeRequest(profile));
        public async Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetAllMessages(DateTime time) => await NetworkCore
            .SendAsync(new AllMessagesRequest(time));
        public async Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetPublicMessages(DateTime time, string pid) => await NetworkCore
            .SendAsync(new PublicMessagesRequest(time, pid));
        public async Task<ApiResponse<GenericResponseStatus>> AskForHelpAsync(int eid) => await NetworkCore
            .SendAsync(new AksForHelpRequest(eid));
        /// <summary>
        /// Unlike the other calls, boot reports its outcome as a GenericNetworkStatus rather than a
        /// request-specific status enum.
        /// </summary>
        public async Task<ApiResponse<GenericNetworkStatus, BootData>> BootAsync(float connectTimeout, float timeout) => await NetworkCore
            .SendAsync(new BootRequest(connectTimeout, timeout));
        public async Task<ApiResponse<GenericResponseStatus>> ProvideHelpAsync(string friendId, int equipId) => await NetworkCore
            .SendAsync(new HelpFixEquipmentRequest(friendId, equipId));
        public async Task<ApiResponse<GenericResponseStatus>> RemoveMessageAsync(string messageId) => await NetworkCore
            .SendAsync(new RemoveMessageRequest(messageId));
        
        public async Task<ApiResponse<SendProfileDataStatus>> PostProfileAsync(string packedSave)
        {
            return await NetworkCore.SendAsync(new PostProfileRequest(packedSave));
        }

        public async Task<ApiResponse<GetProfileDataStatus, GetProfileResponseData>> GetProfileAsync() => await NetworkCore
            .SendAsync(new GetProfileRequest());
        public async Task<ApiResponse<GenericResponseStatus, GetClientIdResponseData>> GetCidAsync(string pid, string key) => await NetworkCore
            .SendAsync(new GetClientIdRequest(pid, key));

        /// <summary>
        /// Returns a tuple instead of the raw ApiResponse. On failure both arrays are null, so
        /// callers must check the status before using them.
        /// </summary>
        public async Task<(GetFriendsStatus status, NetworkInfo[] networks, FriendInfo[] friends)> GetFriendsAsync(bool silentErrors)
        {
            ApiResponse<GetFriendsStatus, FriendsApiGetResponseData> result = await NetworkCore
                .SendAsync(new GetFriendsRequest());

            if (result.IsOk)
            {
                return (result.Status, result.Result.networks, result.Result.friends);
            }
            else
            {
                // With showRetry left false, the dialog offers only Continue, so this await
                // finishes once the player presses it. It returns immediately when silentErrors is
                // true.
                await ReportErrorAsync(result.ErrorCode, Loc.Get("CannotGetFriends"), silent: silentErrors);
                // The numeric error code is reinterpreted as a GetFriendsStatus, so generic
                // network failures (zero or negative codes) arrive as values of that enum.
                return ((GetFriendsStatus)result.ErrorCode, null, null);
            }
        }

        public async Task<ApiResponse<DownloadFriendSaveStatus, byte[]>> GetFriendsSave(string friendProfileId) => await NetworkCore
            .SendAsync(new GetFriendsProfileRequest(friendProfileId));
        public async Task<ApiResponse<GenericResponseStatus>> LinkSocialNetworkAsync(LinkSocialNetworkAction action, NetworkType socialNetwork) => await NetworkCore
            .SendAsync(new PostLinkRequest(action, socialNetwork));

        // PRIVATE METHODS -----------------------------------------------------

        private void SetDefaults()
        {
            Session.Logout();

            isNewClientId = true;
        }

        private void ReportGenericError(GenericNetworkStatus status, string customMessage, Action onContinue, Action onRetry = null)
        {
        }

        /// <summary>
        /// Convert.ToInt32 yields the enum's underlying number. For example, a status whose value
        /// is -1 is routed to ReportGenericError as (GenericNetworkStatus)(-1), while a positive
        /// value gets a localized dialog below.
        /// </summary>
        private void ReportError<TStatus>(TStatus status, string customMessage, Action onContinue, Action onRetry = null) where TStatus : struct, IConvertible
        {
            int code = Convert.ToInt32(status);

            if (code <= 0)
            {
                ReportGenericError((GenericNetworkStatus)code, 
                    customMessage,
                    onContinue, 
                    onRetry);
                return;
            }

            // Localization keys are the enum type name joined to the member name. For example, a
            // GetFriendsStatus member named Foo looks up "GetFriendsStatusFooHeader", and the
            // message lookup is "GetFriendsStatusFooMessage" with customMessage passed along.
            var header = Loc.Get($"{typeof(TStatus).Name}{status}Header");
            var message = Loc.Get($"{typeof(TStatus).Name}{status}Message", customMessage);

            // A Retry button appears only when a retry callback exists. Otherwise the second
            // button has no action and a literal, unlocalized "Cancel" label.
            if (onRetry != null)
            {
                ModalConfirmWindow.QueueModalConfirmMessage(header,
                    message,
                    onContinue,
                    Loc.Get("idContinue"),
                    onRetry,
                    Loc.Get("idRetry")
                    , iconType: GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
            }
            else
            {
                ModalConfirmWindow.QueueModalConfirmMessage(header,
                    message,
                    onContinue,
                    Loc.Get("idContinue"),
                    null,
                    "Cancel",
                    iconType: GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
            }
        }

        /// <summary>
        /// Only generic network errors are shown to the player here. Request-specific verification
        /// statuses are returned to the caller without a dialog.
        /// </summary>
        public async Task<PurchaseVerificationStatus> PurchaseVerificationAsync(string receipt)
        {
            ApiResponse<PurchaseVerificationStatus> response = await NetworkCore.SendAsync(new InAppVerifyRequest(receipt));

            if (response.HasGenericErrors)
            {
                await ReportErrorAsync(response.GenericStatus, Loc.Get("PurchaseVerificationStatusCannotPerformVerification"));
            }

            return response.Status;
        }

        /// <summary>
        /// Returns a task that completes with true when the player presses Continue, or with false
        /// when they press Retry (offered only if showRetry is set). When silent is true it returns
        /// an already-completed false and shows nothing. Both callers in this class await the task
        /// without reading its result.
        /// </summary>
        private Task<bool> ReportErrorAsync<TStatus>(TStatus status, string customMessage, bool showRetry = false, bool silent = false) where TStatus : struct, IConvertible
        {
            if (silent) return Task.FromResult<bool>(false);

            var tcs = new TaskCompletionSource<bool>();
          
            // The lambdas capture tcs, so whichever button the modal window invokes completes the
            // task that the caller is awaiting.
            ReportError(status, customMessage, () => { tcs.SetResult(true); }, showRetry ? () => { tcs.SetResult(false); } : (Action)null); 

            return tcs.Task;
        }

    }
}
