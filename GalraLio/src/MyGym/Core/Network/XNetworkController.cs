/*
 * Handles the client's server traffic: startup login and save synchronisation, a background job
 * that uploads the local save during play, purchase verification, and social requests such as
 * friends, likes, messages and account linking. Startup runs StartupLoginAndSync, which loads the
 * local network data, forces a fresh login, and then either uploads the local save, downloads the
 * server save, does nothing, or asks the player to choose. During play, StartInGameJobs starts
 * InGameSaveUploadJob, which polls the flags set by NotifySaveGameUpdated and OnApplicationPause
 * and uploads the file through TryUploadSaveToServerAsync. Failures become modal windows through
 * ReportErrorAsync, whose boolean result tells callers whether the player chose continue or retry.
 * The persisted NetworkData timestamps and the Session's server-side profile data drive each sync
 * decision.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.Network.Shared;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using strange.extensions.injector.api;
using FileSystem;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Core.Network
{
    // per-scene functions
    [Implements(typeof(INetworkController), InjectionBindingScope.SINGLE_CONTEXT)]
    public class XNetworkController : INetworkController
    {
        /// <summary>
        /// Comes from the "Global" named binding rather than this context's default binding.
        /// </summary>
        [Inject("Global")]
        public ICoroutineProvider CoroutineProvider { get; set; }

        /// <summary>
        /// Persisted local record for the client id, profile id, level and experience metadata, and
        /// the uploaded and downloaded save timestamps; every sync decision reads it, and each
        /// change is followed by TrySave.
        /// </summary>
        [Inject]
        public LocalNetworkData NetworkData { get; set; }

        /// <summary>
        /// Supplies the upload rates and the startup delay used by InGameSaveUploadJob.
        /// </summary>
        [Inject]
        public NetworkSettings NetworkSettings { get; set; }

        /// <summary>
        /// Holds login state plus the server's view of the profile (lastClientId, activeClientId,
        /// profileSaved, level, experience) that the sync decisions compare against local data.
        /// </summary>
        [Inject]
        public Session Session { get; set; }

        /// <summary>
        /// Sends every request in this class and holds the boot status and the client-to-server
        /// clock offset.
        /// </summary>
        [Inject]
        public XNetworkCore NetworkCore { get; set; }

        /// <summary>
        /// Runs after injection, so Session is already set when this controller registers itself on
        /// it.
        /// </summary>
        [PostConstruct]
        public void Awake()
        {
            // Logs out and marks the client id as new, so the first startup sync follows the
            // new-client branch until an upload succeeds.
            SetDefaults();
            Session.Controller = this;
        }

        /// <summary>
        /// Going to the background refreshes the cached file info and forces the next upload to
        /// skip the rate delay. The job still needs an earlier NotifySaveGameUpdated call before it
        /// uploads anything.
        /// </summary>
        void INetworkController.OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus && mainSaveGameFileInfo != null)
            {
                // FileInfo caches its properties, so Refresh is needed before the upload job
                // compares LastWriteTimeUtc again.
                mainSaveGameFileInfo.Refresh();
                forceImmediateSaveGameUpdate = true;
            }
            // The core receives the pause change in both directions, even when no save file is
            // being tracked.
            NetworkCore.OnApplicationPause(pauseStatus);
        }

        /// <summary>
        /// Lighter version of the startup path: it only loads local data and drops the session,
        /// with no login or sync. It returns false when the data cannot be loaded.
        /// </summary>
        public bool QuickInit()
        {
            if (!NetworkData.TryLoad())
                return false;

            Session.Logout();
            return true;
        }

        /// <summary>
        /// Set true in SetDefaults and cleared after a successful profile upload in
        /// TryUploadSaveToServerAsync. While true, startup sync takes the new-client branch and
        /// GetAllMessages does not hit the server.
        /// </summary>
        public bool isNewClientId { get; set; }

        private string CurrentClientId => NetworkData.Data.clientID;

        /// <summary>
        /// Falls back to zero when no core is injected, so the conflict-time arithmetic still
        /// works.
        /// </summary>
        public TimeSpan clientFromServerTimeDifference => NetworkCore?.ClientFromServerTimeDifference ?? TimeSpan.Zero;

        public NetworkFileTimeStamps downloadedFileTimeStamps => NetworkData.Data?.downloadedFileTimeStamps;

        /// <summary>
        /// Yields an empty string when NetworkData itself is null; a loaded NetworkData with null
        /// Data is not guarded here.
        /// </summary>
        public string profileId => NetworkData == null ? string.Empty : NetworkData.Data.profileId;

        /// <summary>
        /// Callback wrapper around StartupLoginAndSyncAsync for callers that do not await;
        /// onComplete runs only after the whole login and sync chain has finished.
        /// </summary>
        public async void StartupLoginAndSync(string saveGameFileName, bool silentErrors, OnStartupSyncComplete onComplete)
        {
            var status = await StartupLoginAndSyncAsync(saveGameFileName, silentErrors);
            Log($"StartupLoginAndSync complete, status {status}");
            onComplete(status);
        }

        /// <summary>
        /// Returns InitializationFailedWaitForever when local data is missing, a failed status when
        /// login fails, and otherwise whatever PerformStartupSyncAsync decides.
        /// </summary>
        private async Task<StartupSynchronizationStatus> StartupLoginAndSyncAsync(string saveGameFileName, bool silentErrors)
        {
            // 1. Data file is not present? Quit.
            if (!NetworkData.TryLoad())
            {
                // Quit is requested, and the returned status also tells the caller not to continue
                // or retry.
                PersistentCore.Quit(true);
                return StartupSynchronizationStatus.InitializationFailedWaitForever;
            }

            // 2. Data file is present? Force re-login.
            Session.Logout();
            // The splash text is set before login so the player sees progress while the login
            // request is pending.
            PersistentCore.instance.splashScreenView.progressText = Loc.Get("SplashScreenMessageConnecting");
            var loginStatus = await Session.Login(true, true, true);
            if (loginStatus != LoginStatus.OK)
            {
                // Login statuses share numeric values with GenericNetworkStatus, so this cast lets
                // the version and maintenance cases be tested by name.
                var loginStatusError = (GenericNetworkStatus)loginStatus;
                Debug.Log($"Network Status: {loginStatusError}");
                // Outdated version, too-high version and server maintenance always show a window,
                // even when silentErrors is set. Any other login failure is silent only when
                // silentErrors is true.
                if (!silentErrors || loginStatusError == GenericNetworkStatus.OutdatedVersion ||
                    loginStatusError == GenericNetworkStatus.TooHighVersion || loginStatusError == GenericNetworkStatus.ServerMaintenance)
                {
                    // Continue in the window maps to InitializationFailedContinue and retry maps
                    // to InitializationFailedRetry. For the three version and maintenance
                    // statuses, ReportGenericError offers no retry button.
                    return await ReportErrorAsync(loginStatus, Loc.Get("StartupSyncTryAgain"), true)
                        ? StartupSynchronizationStatus.InitializationFailedContinue
                        : StartupSynchronizationStatus.InitializationFailedRetry;
                }
                // Reached only for silent login failures: startup goes on without a network
                // session and without a window.
                return StartupSynchronizationStatus.InitializationFailedContinue;
            }

            // 3. This is new game? Ok, sync data if present.
            // 4. This is old user on new device? Download data from server.
            // 5. This is old user on old device? If client version was recently modified, check local data file timestamp, and download newer save from server, if needed.
            return await PerformStartupSyncAsync(saveGameFileName);
        }

        /// <summary>
        /// Callback version: only generic transport errors are shown to the player, and onComplete
        /// always receives the response status, success or not.
        /// </summary>
        public async void PurchaseVerification(string receipt, Action<PurchaseVerificationStatus> onComplete)
        {
            var response = await NetworkCore.SendAsync(new InAppVerifyRequest(receipt));
            if (response.HasGenericErrors)
            {
                await ReportErrorAsync(response.GenericStatus, Loc.Get("PurchaseVerificationStatusCannotPerformVerification"));
            }
            onComplete(response.Status);
        }

        /// <summary>
        /// Unlike the callback version, a CannotPerformVerification status is also reported, and
        /// the report uses that purchase status rather than the generic one. The status is returned
        /// either way.
        /// </summary>
        public async Task<PurchaseVerificationStatus> PurchaseVerificationAsync(string receipt)
        {
            var response = await NetworkCore.SendAsync(new InAppVerifyRequest(receipt));
            if (response.HasGenericErrors || response.Status == PurchaseVerificationStatus.CannotPerformVerification)
            {
                await ReportErrorAsync(PurchaseVerificationStatus.CannotPerformVerification, Loc.Get("PurchaseVerificationCannotPerformVerification"));
            }
            return response.Status;
        }

        /// <summary>
        /// The social wrappers below send one request each and return the raw response; error
        /// handling is left to the caller.
        /// </summary>
        public async Task<ApiResponse<GetLeaderboardStatus, LeaderboardResponseData>> GetLeaderboardAsync(int index, bool friendsOnly)
        {
            return await NetworkCore.SendAsync(new GetLeaderboardRequest(index, friendsOnly));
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

        /// <summary>
        /// While the client id is new, this returns a locally built Error response and sends
        /// nothing.
        /// </summary>
        public async Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetAllMessages(DateTime time)
        {
            if (isNewClientId)
            {
                return new ApiResponse<GenericResponseStatus, MessagesResponseData>
                {
                    Status = GenericResponseStatus.Error
                };
            }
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

        public async Task<ApiResponse<GenericResponseStatus>> ProvideHelpAsync(string friendId, int equipId)
        {
            return await NetworkCore.SendAsync(new HelpFixEquipmentRequest(friendId, equipId));
        }

        public async Task<ApiResponse<GenericResponseStatus>> RemoveMessageAsync(string messageId)
        {
            return await NetworkCore.SendAsync(new RemoveMessageRequest(messageId));
        }

        /// <summary>
        /// On failure, the error is reported (unless silent) and the shared error code is cast to
        /// GetFriendsStatus, with both arrays null. On success, both arrays come from the response.
        /// </summary>
        public async Task<(GetFriendsStatus status, NetworkInfo[] networks, FriendInfo[] friends)> GetFriendsAsync(bool silentErrors)
        {
            var response = await NetworkCore.SendAsync(new GetFriendsRequest());
            if (!response.IsOk)
            {
                // Only a continue button is offered, so this await completes when the player
                // dismisses the window, or at once when silentErrors is true.
                await ReportErrorAsync(response.ErrorCode, Loc.Get("CannotGetFriends"), false, silentErrors);
                return ((GetFriendsStatus)response.ErrorCode, null, null);
            }
            return (response.Status, response.Result.networks, response.Result.friends);
        }

        /// <summary>
        /// Callback wrapper around DownloadFriendSaveFromServerAsync.
        /// </summary>
        public async void DownloadFriendSaveFromServer(string friendProfileId, string friendSaveGameFileName, bool silentErrors, OnDownloadFriendSaveComplete onComplete)
        {
            var result = await DownloadFriendSaveFromServerAsync(friendProfileId, friendSaveGameFileName, silentErrors);
            onComplete(result);
        }

        /// <summary>
        /// Logs in without forcing it, then downloads the friend's profile straight into
        /// friendSaveGameFileName. Any exception from the file or the request gives Failed.
        /// </summary>
        private async Task<DownloadFriendSaveStatus> DownloadFriendSaveFromServerAsync(string friendProfileId, string friendSaveGameFileName, bool silentErrors)
        {
            // The FileInfo is created before login so the same instance can be deleted, handed to
            // the request, and refreshed afterwards.
            var fileInfo = new FileInfo(friendSaveGameFileName);

            PersistentCore.instance.splashScreenView.progressText = Loc.Get("SplashScreenMessageDownloadFriendSaveGame");
            var loginStatus = await Session.Login(false, false, false);
            if (loginStatus != LoginStatus.OK)
            {
                await ReportErrorAsync(loginStatus, Loc.Get("CannotDownloadFriendsSaveGame"), false, silentErrors);
                return DownloadFriendSaveStatus.Failed;
            }

            try
            {
                if (fileInfo.Exists)
                {
                    // Deleting first means a failed download leaves no stale copy of an earlier
                    // friend save at this path.
                    fileInfo.Delete();
                }
                var response = await NetworkCore.SendAsync(new GetFriendsProfileRequest(friendProfileId, fileInfo));
                if (!response.IsOk)
                {
                    PersistentCore.instance.Analytics.GameEvent("Friend SaveGame Download Failed", "Status", response.ToString());
                    await ReportErrorAsync(response.GenericStatus, Loc.Get("CannotDownloadFriendsSaveGame"), false, silentErrors);
                    return DownloadFriendSaveStatus.Failed;
                }
                // Refreshes the cached properties after the request has written the file, for
                // callers holding the same path.
                fileInfo.Refresh();
                return DownloadFriendSaveStatus.OK;
            }
            catch (Exception)
            {
                return DownloadFriendSaveStatus.Failed;
            }
        }

        /// <summary>
        /// Callback wrapper that passes the three parts of SendFriendsAsync's tuple to onComplete.
        /// </summary>
        public async void SendFriends(string socialNetworkName, string networkUserId, string name, string email, string[] friendIds, bool silentErrors, OnSendFriendsComplete onComplete)
        {
            var (sendFriendsStatus, genericResponseStatus, action) = await SendFriendsAsync(socialNetworkName, networkUserId, name, email, friendIds, silentErrors);
            onComplete(sendFriendsStatus, genericResponseStatus, action);
        }

        /// <summary>
        /// Posts the social network identity and friend list. OK, Conflict and AnotherIDUsed go on
        /// to their branches, and any other status is reported and returned. The middle tuple slot
        /// is Ok only when LinkSocialNetworkAsync succeeds; every path in this method itself
        /// returns Error there.
        /// </summary>
        private async Task<(SendFriendsStatus, GenericResponseStatus, LinkSocialNetworkAction)> SendFriendsAsync(string socialNetworkName, string networkUserId, string name, string email, string[] friendIds, bool silentErrors)
        {
            LoginStatus loginStatus = await Session.Login(false, false, false);
            if (loginStatus != LoginStatus.OK)
            {
                await ReportErrorAsync(loginStatus, Loc.Get("CannotSendFriends"), false, silentErrors);
                // The login status is cast into SendFriendsStatus, relying on both enums sharing
                // numeric error values.
                return ((SendFriendsStatus)loginStatus, GenericResponseStatus.Error, LinkSocialNetworkAction.SaveCurrent);
            }

            var response = await NetworkCore.SendAsync(new PostFriendsRequest(socialNetworkName, networkUserId, name, email, friendIds));
            var status = response.Status;
            // True for every status except OK, Conflict and AnotherIDUsed.
            var needsLogout = status != SendFriendsStatus.OK && status != SendFriendsStatus.Conflict && !(status == SendFriendsStatus.AnotherIDUsed);
            if (needsLogout)
            {
                await ReportErrorAsync(loginStatus, Loc.Get("CannotSendFriends"), false, silentErrors);
                return (status, GenericResponseStatus.Error, LinkSocialNetworkAction.SaveCurrent);
            }

            // Conflict means the social account already belongs to another profile. The player
            // picks between restoring that profile and keeping the current one, and the choice
            // becomes the action posted by LinkSocialNetworkAsync.
            if (status == SendFriendsStatus.Conflict)
            {
                PersistentCore.instance.Analytics.GameEvent("Social Link Conflict: Ask", new GameEventParam("SocialNetwork", socialNetworkName), new GameEventParam("NetworkUserId", networkUserId));
                // A true result comes from the first button, labelled with the link text, and is
                // read as restore.
                var restore = await PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessageAsync(Loc.Get("SocialLinkConflictHeader"), Loc.Get("SocialLinkConflictMessage"), true, Loc.Get("SocialLinkConflictLinkButton"), Loc.Get("SocialLinkConflictKeepSeparateButton"), ModalConfirmWindow.IconType.Default);
                if (restore)
                {
                    PersistentCore.instance.Analytics.GameEvent("Social Link Conflict: Restore", new GameEventParam("SocialNetwork", socialNetworkName), new GameEventParam("NetworkUserId", networkUserId));
                    var (linkStatus, linkResponseStatus, linkAction) = await LinkSocialNetworkAsync(LinkSocialNetworkAction.Restore, socialNetworkName);
                    return (linkStatus, linkResponseStatus, linkAction);
                }
                else
                {
                    PersistentCore.instance.Analytics.GameEvent("Social Link Conflict: Keep Current", new GameEventParam("SocialNetwork", socialNetworkName), new GameEventParam("NetworkUserId", networkUserId));
                    var (linkStatus, linkResponseStatus, linkAction) = await LinkSocialNetworkAsync(LinkSocialNetworkAction.SaveCurrent, socialNetworkName);
                    return (linkStatus, linkResponseStatus, linkAction);
                }
            }
            else if (status == SendFriendsStatus.AnotherIDUsed)
            {
                // The window has only one button, so the await just waits for it to be dismissed
                // before returning.
                PersistentCore.instance.Analytics.GameEvent("Social Link Conflict: Another ID Used", new GameEventParam("SocialNetwork", socialNetworkName), new GameEventParam("NetworkUserId", networkUserId));
                await PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessageAsync(Loc.Get("CannotSendFriendsAnotherIDUsedHeader", socialNetworkName), Loc.Get("CannotSendFriendsAnotherIDUsedMessage", socialNetworkName), false, Loc.Get("idContinue"), "Cancel", ModalConfirmWindow.IconType.Default);
                return (status, GenericResponseStatus.Error, LinkSocialNetworkAction.SaveCurrent);
            }
            else
            {
                return (status, GenericResponseStatus.Error, LinkSocialNetworkAction.SaveCurrent);
            }
        }

        /// <summary>
        /// Posts the chosen link action after a fresh login check. With Restore, a successful link
        /// is followed by a restart message and a full reload.
        /// </summary>
        private async Task<(SendFriendsStatus status, GenericResponseStatus responseStatus, LinkSocialNetworkAction action)> LinkSocialNetworkAsync(LinkSocialNetworkAction action, string socialNetworkName)
        {
            LoginStatus loginStatus = await Session.Login(false, false, false);
            if (loginStatus != LoginStatus.OK)
            {
                // The key is built from the enum name, for example
                // "CannotLinkSocialNetworkRestore" or "CannotLinkSocialNetworkSaveCurrent".
                await ReportErrorAsync(loginStatus, Loc.Get("CannotLinkSocialNetwork" + action), false);
                return ((SendFriendsStatus)loginStatus, GenericResponseStatus.Error, LinkSocialNetworkAction.SaveCurrent);
            }
            var response = await NetworkCore.SendAsync(new PostLinkRequest(action, socialNetworkName));
            if (!response.IsOk)
            {
                await ReportErrorAsync(response.ErrorCode, Loc.Get("CannotLinkSocialNetwork" + action), false);
                return (SendFriendsStatus.OK, GenericResponseStatus.Error, action);
            }
            
            if (action == LinkSocialNetworkAction.Restore)
            {
                PersistentCore.instance.Analytics.GameEvent("Link Social Network Profile: Restart Ask", "SocialNetwork", socialNetworkName);
                // The reload is scheduled only after this single-button window is dismissed, so
                // the player always sees the restart notice first.
                await PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessageAsync(Loc.Get("SocialLinkConflictRestartHeader"), Loc.Get("SocialLinkConflictRestartMessage"), false, Loc.Get("idRestart"), "Cancel", ModalConfirmWindow.IconType.Default);
                PersistentCore.instance.Analytics.GameEvent("Link Social Network Profile: Restart Confirm", "SocialNetwork", socialNetworkName);
                PersistentCore.ScheduleFullReload();
                return (SendFriendsStatus.OK, GenericResponseStatus.Ok, action);
            }
            else
            {
                return (SendFriendsStatus.OK, GenericResponseStatus.Ok, action);
            }
        }

        /// <summary>
        /// Tracked save file for the in-game upload job. Setting it to null makes the job loop exit
        /// at its next check.
        /// </summary>
        private FileInfo mainSaveGameFileInfo = null;
        /// <summary>
        /// Set by pause and forced notifications; lets the next upload skip the rate delay. The job
        /// clears it when it starts an upload attempt.
        /// </summary>
        private bool forceImmediateSaveGameUpdate = false;
        /// <summary>
        /// Set by NotifySaveGameUpdated and cleared by the job when it starts an upload attempt, so
        /// each attempt needs a new notification.
        /// </summary>
        private bool saveGameUpdateNotified = false;
        /// <summary>
        /// Non-null while an upload job is running; StartInGameJobs uses it to avoid starting a
        /// second job.
        /// </summary>
        private Task inGameSaveUploadTask = null;
        /// <summary>
        /// Its token is passed to the job, and CancelAllInGameOperations cancels it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = null;

        /// <summary>
        /// Starts the background upload job for saveGameFileName unless one is already recorded as
        /// running. The job starts for every boot status except OutdatedVersion.
        /// </summary>
        public void StartInGameJobs(string saveGameFileName)
        {
            cancellationTokenSource = new CancellationTokenSource();
            if (inGameSaveUploadTask == null) {
                if (NetworkCore.BootStatus == GenericNetworkStatus.OK || NetworkCore.BootStatus != GenericNetworkStatus.OutdatedVersion) {
                    mainSaveGameFileInfo = new FileInfo(saveGameFileName);
                    inGameSaveUploadTask = InGameSaveUploadJob(cancellationTokenSource.Token);
                } else {
                    Debug.LogWarningFormat("In-game save upload routine will not be started, unrecoverable network initialization error: {0}.", NetworkCore.BootStatus);
                }
            }
        }

        /// <summary>
        /// Stops network activity and resets the job state, so a later StartInGameJobs call can
        /// start a new job. The session is logged out last.
        /// </summary>
        public void CancelAllInGameOperations()
        {
            NetworkCore.CancelAllRequests();
            if (cancellationTokenSource != null)
                cancellationTokenSource.Cancel();
            inGameSaveUploadTask = null;
            saveGameUpdateNotified = false;
            mainSaveGameFileInfo = null;
            Session.Logout();
        }

        /// <summary>
        /// Marks the local save as changed so the upload job picks it up. forceImmediateUpdate
        /// skips the rate delay for that upload.
        /// </summary>
        public void NotifySaveGameUpdated(bool forceImmediateUpdate)
        {
            if (mainSaveGameFileInfo != null)
                mainSaveGameFileInfo.Refresh();
            if (forceImmediateUpdate)
                forceImmediateSaveGameUpdate = true;
            saveGameUpdateNotified = true;

            // Once the local file changes, the downloaded-save record no longer describes it.
            // Clearing it stops the no-action branch of the existing-client startup sync from
            // matching.
            if (NetworkData.Data.downloadedFileTimeStamps != null) {
                NetworkData.Data.SetDownloadedFileTimeStamps(null);
                NetworkData.TrySave();
            }
        }

        /// <summary>
        /// The stored level and experience are sent with each profile upload and shown as the
        /// device side of the save conflict window.
        /// </summary>
        public void SetSaveMetaData(int level, int experience)
        {
            NetworkData.Data.SetLevelMeta(level);
            NetworkData.Data.SetExperienceMeta(experience);
            NetworkData.TrySave();
        }

        /// <summary>
        /// Called from Awake before the controller registers itself with the Session.
        /// </summary>
        private void SetDefaults()
        {
            Session.Logout();
            isNewClientId = true;
        }

        /// <summary>
        /// Chooses the new-client or existing-client decision tree using isNewClientId, which only
        /// a successful upload clears.
        /// </summary>
        private async Task<StartupSynchronizationStatus> PerformStartupSyncAsync(string saveGameFileName)
        {
            Log("PerformStartupSync");
            var saveFile = new FileInfo(saveGameFileName);
            if (isNewClientId)
            {
                return await PerformStartupSyncForNewClientId(saveFile);
            }
            return await PerformStartupSyncForExistingClientId(saveFile);
        }

        /// <summary>
        /// Checks are made in order, and the first match wins. No local file: download. The
        /// server's last save came from this client: upload. The local file is unchanged since our
        /// last upload: download. The local file matches our last download and the server's save
        /// time is unchanged: no action. Otherwise both sides changed and the player chooses.
        /// </summary>
        private async Task<StartupSynchronizationStatus> PerformStartupSyncForExistingClientId(FileInfo saveFile)
        {
            if (!saveFile.Exists)
            {
                Debug.Log("SYNC DECISION IS MADE: Existing Client id, no save file present, trying to download from server (OK, if no save on server).");
                PersistentCore.instance
                    .Analytics.GameEvent("Startup Sync",
                        new GameEventParam("Decision", "Existing Client ID, No Save, Download"),
                        new GameEventParam("ProfileID", profileId));

                // With no recorded timestamps there is nothing stale to clear, so the download
                // starts directly.
                if (NetworkData.Data.uploadedFileTimeStamps == null && NetworkData.Data.downloadedFileTimeStamps == null)
                    return await SaveFromServerAsync(saveFile, false);

                // Leftover timestamps describe a file that no longer exists, so they are cleared
                // and saved before downloading. A failed save stops startup with WaitForever.
                NetworkData.Data.SetUploadedFileTimeStamps(null);
                NetworkData.Data.SetDownloadedFileTimeStamps(null);
                if (!NetworkData.TrySave())
                    return StartupSynchronizationStatus.InitializationFailedWaitForever;
                return await SaveFromServerAsync(saveFile, false);
            }

            // When the server's last save came from this client id, the local file is at least as
            // new, and TryUploadSaveToServerAsync sends it only if it changed since the last
            // upload.
            if (Session.Data.lastClientId == CurrentClientId)
            {
                Debug.Log("SYNC DECISION IS MADE: Existing Client id, last save is made by it, trying to upload file (if needed).");
                PersistentCore.instance
                    .Analytics.GameEvent("Startup Sync",
                        new GameEventParam("Decision", "Existing Client ID, Upload"),
                        new GameEventParam("ProfileID", profileId));
                return await SaveToServerAsync(saveFile);
            }

            if (NetworkData.Data.SaveWasRecentlyUploaded(saveFile))
            {
                Debug.Log("SYNC DECISION IS MADE: Existing Client id, no recently downloaded file, we uploaded file previously and it didn't changed locally from last upload - can safely download updated file from server.");
                PersistentCore.instance
                    .Analytics.GameEvent("Startup Sync",
                        new GameEventParam("Decision", "Existing Client ID, Download"),
                        new GameEventParam("ProfileID", profileId));
                return await SaveFromServerAsync(saveFile, false);
            }

            // All three must match: the file's write time equals the downloaded stamp, the stamp
            // belongs to the current profile, and the server's profileSaved equals the upload time
            // recorded with that download.
            if (NetworkData.Data.downloadedFileTimeStamps != null && NetworkData.Data.downloadedFileTimeStamps.fileTimeStamp == saveFile.LastWriteTimeUtc.ToUniversalTime() &&
                NetworkData.Data.downloadedFileTimeStamps.profileId == NetworkData.Data.profileId &&
                NetworkData.Data.downloadedFileTimeStamps.uploadServerTimeStamp == Session.Data.profileSaved)
            {
                Debug.Log("SYNC DECISION IS MADE: Existing Client id, recently downloaded save file and it didn't changed locally or on server, no action is needed.");
                PersistentCore.instance
                    .Analytics.GameEvent("Startup Sync",
                        new GameEventParam("Decision", "Existing Client ID, No Action"),
                        new GameEventParam("ProfileID", profileId));
                return StartupSynchronizationStatus.OK;
            }
            // Reached only when no earlier rule proved which side is newer.
            return await PerformStartupSyncWhenBothSavesWereChanged(saveFile);
        }

        /// <summary>
        /// Builds the conflict window from the server's and the device's level, experience and age,
        /// then downloads or uploads according to the player's choice.
        /// </summary>
        private async Task<StartupSynchronizationStatus> PerformStartupSyncWhenBothSavesWereChanged(FileInfo saveFile)
        {
            Debug.Log("SYNC DECISION BY USER: There's modifications both to server and client versions of save game, user needs to take action." );
            PersistentCore.instance
                .Analytics.GameEvent("Startup Sync",
                    new GameEventParam("Decision", "Existing Client ID, Conflict"),
                    new GameEventParam("ProfileID", profileId));

            var now = DateTime.UtcNow;
            // Worked example: now 12:00, profileSaved 11:50, clock offset +2 minutes gives 8
            // minutes. A negative result is clamped to zero below so the window never shows a time
            // in the future.
            var timeSinceCloudWasModified = now - Session.Data.profileSaved - clientFromServerTimeDifference;
            if (timeSinceCloudWasModified < TimeSpan.Zero)
            {
                Debug.LogWarning($"Negative Cloud modification time difference! Time now {now}, server's profile saved: {Session.Data.profileSaved}, client time difference from server: {clientFromServerTimeDifference}");
                timeSinceCloudWasModified = TimeSpan.Zero;
            }
            // Uses the local clock only, with no offset correction, since the file's write time
            // was set by this device.
            var timeSinceLocalWasModified = now - saveFile.LastWriteTimeUtc.ToUniversalTime();
            if (timeSinceLocalWasModified < TimeSpan.Zero)
            {
                Debug.LogWarning($"Negative Local modification time difference! Time now {now}, server last write time: {saveFile.LastWriteTimeUtc}");
                timeSinceLocalWasModified = TimeSpan.Zero;
            }

            // The experience table turns raw experience plus level into both the ratio and the
            // display text for each side.
            var expTable = new MyGym.Data.PlayerProfile.ExperienceLevels(DataTables.instance.experienceLevels);
            var conflictViewData = new ConflictViewData
            {
                CloudLevel = Session.Data.level,
                CloudExp = expTable.GetExpRatioStr(Session.Data.experience, Session.Data.level),
                CloudExpRatio = expTable.GetExpRatio(Session.Data.experience, Session.Data.level),
                CloudDateAgo = timeSinceCloudWasModified,
                DeviceLevel = NetworkData.Data.levelMeta,
                DeviceExp = expTable.GetExpRatioStr(NetworkData.Data.experienceMeta, NetworkData.Data.levelMeta),
                DeviceExpRatio = expTable.GetExpRatio(NetworkData.Data.experienceMeta, NetworkData.Data.levelMeta),
                DeviceDateAgo = timeSinceLocalWasModified
            };
            // Waits for the player's choice in the conflict window.
            var restoreDirectionFromServer = await SaveConflictVewAsync(conflictViewData);

            if (restoreDirectionFromServer)
            {
                Debug.Log("SYNC DECISION IS MADE: User selected cloud save game version, trying to download it (and expecting it on server)!");
                PersistentCore.instance
                    .Analytics.GameEvent("Startup Sync: User Decision",
                        new GameEventParam("Decision", "Use Server"),
                        new GameEventParam("ProfileID", profileId));
                // The server save should exist here, but expected is false, so a NotFound response
                // still counts as success.
                return await SaveFromServerAsync(saveFile, false);
            }
            else
            {
                Debug.Log("SYNC DECISION IS MADE: User selected local save game version, trying to upload it on server (still can have conflict)!");
                PersistentCore.instance
                    .Analytics.GameEvent("Startup Sync: User Decision",
                        new GameEventParam("Decision", "Use Local"),
                        new GameEventParam("ProfileID", profileId));
                // This upload can still return Conflict if another client became active meanwhile;
                // SaveToServerAsync handles that.
                return await SaveToServerAsync(saveFile);
            }
        }

        /// <summary>
        /// A new client with a local file uploads it; with no file, nothing is done and startup
        /// continues.
        /// </summary>
        private async Task<StartupSynchronizationStatus> PerformStartupSyncForNewClientId(FileInfo saveFile)
        {
            if (saveFile.Exists)
            {
                Debug.Log("SYNC DECISION IS MADE: New Client id, local save file exists, trying to upload on server.");
                PersistentCore.instance
                    .Analytics.GameEvent("Startup Sync",
                        new GameEventParam("Decision", "New Client ID, Upload"),
                        new GameEventParam("ProfileID", profileId));
                return await SaveToServerAsync(saveFile);
            }
            Debug.Log("SYNC DECISION IS MADE: New Client id, no local save file, no action is made.");
            PersistentCore.instance
                .Analytics.GameEvent("Startup Sync",
                    new GameEventParam("Decision", "New Client ID, No Save"),
                    new GameEventParam("ProfileID", profileId));
            return StartupSynchronizationStatus.OK;
        }

        /// <summary>
        /// Adapts the conflict window's two callbacks into a Task. The first callback resolves
        /// true, which the caller reads as choosing the server copy; the second resolves false.
        /// </summary>
        private Task<bool> SaveConflictVewAsync(ConflictViewData conflictViewData)
        {
            var tcs = new TaskCompletionSource<bool>();
            PersistentCore.instance.saveConflictView.Show(
                conflictViewData.CloudLevel,
                conflictViewData.CloudExp,
                conflictViewData.CloudExpRatio,
                conflictViewData.CloudDateAgo,
                conflictViewData.DeviceLevel,
                conflictViewData.DeviceExp,
                conflictViewData.DeviceExpRatio,
                conflictViewData.DeviceDateAgo,
                () => tcs.SetResult(true),
                () => tcs.SetResult(false));
            return tcs.Task;
        }

        /// <summary>
        /// Downloads into the save file's place. When expected is false, a missing server save is
        /// treated as success. Other failures show a window whose continue or retry choice becomes
        /// the startup status.
        /// </summary>
        private async Task<StartupSynchronizationStatus> SaveFromServerAsync(FileInfo fileInfo, bool expected)
        {
            Log("SaveFromServerAsync");
            PersistentCore.instance.splashScreenView.progressText = Loc.Get("SplashScreenMessageSyncDownload");
            var result = await TryDownloadSaveFromServerAsync(fileInfo);

            // Every caller shown passes false, so a profile with no server save, such as one never
            // uploaded, starts normally.
            if (!expected && result == GetProfileDataStatus.NotFound)
                result = GetProfileDataStatus.OK;

            if (result == GetProfileDataStatus.OK)
                return StartupSynchronizationStatus.OK;

            return await ReportErrorAsync(result, Loc.Get("StartupSyncTryAgain"), true)
                ? StartupSynchronizationStatus.InitializationFailedContinue
                : StartupSynchronizationStatus.InitializationFailedRetry;
        }

        /// <summary>
        /// Uploads during startup. Conflict always leads to a forced retry after a logout and a
        /// notice; other failures let the player continue or retry.
        /// </summary>
        private async Task<StartupSynchronizationStatus> SaveToServerAsync(FileInfo fileInfo)
        {
            Log("SaveToServerAsync");
            PersistentCore.instance.splashScreenView.progressText = Loc.Get("SplashScreenMessageSyncUpload");
            var result = await TryUploadSaveToServerAsync(fileInfo);
            Log($"statuf of upload: {result}");  
            if (result == SendProfileDataStatus.OK)
                return StartupSynchronizationStatus.OK;

            if (result == SendProfileDataStatus.Conflict)
            {
                // Logging out makes the retry start with a fresh login, which reloads the server's
                // active client data checked by the upload.
                Session.Logout();
                PersistentCore.instance.Analytics.GameEvent("Save Upload Conflict: Startup", "ProfileID", profileId);
                await PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessageAsync(
                    Loc.Get("StartupSyncSaveConflictHeader"), Loc.Get("StartupSyncSaveConflictMessage"), false,
                    Loc.Get("idRetry"), "Cancel", ModalConfirmWindow.IconType.Default);
                return StartupSynchronizationStatus.InitializationFailedRetry;
            }

            var continueAnyway = await ReportErrorAsync(result, Loc.Get("StartupSyncTryAgain"), true);
            if (continueAnyway)
                return StartupSynchronizationStatus.InitializationFailedContinue;
            return StartupSynchronizationStatus.InitializationFailedRetry;
        }

        /// <summary>
        /// Uploads the file only when it is new to the server. A null, missing or empty file counts
        /// as OK without sending anything. Returns Conflict when another client id is active for
        /// the profile.
        /// </summary>
        private async Task<SendProfileDataStatus> TryUploadSaveToServerAsync(FileInfo saveGameFileInfo)
        {
            Log("TryUploadSaveToServerAsync");

            if (saveGameFileInfo == null)
                return SendProfileDataStatus.OK;

            saveGameFileInfo.Refresh();
            if (saveGameFileInfo.Exists && saveGameFileInfo.Length > 0)
            {
                DateTime saveGameTimeStampUtc;

                try
                {
                    // The stored write time is read through LastWriteTimeUtc again so the value
                    // can be compared with both UtcNow and the uploaded timestamps.
                    saveGameTimeStampUtc = saveGameFileInfo.LastWriteTimeUtc.ToUniversalTime();

                    var currentTimeUtc = DateTime.UtcNow;
                    // A write time ahead of the device clock is moved back to now on disk as well,
                    // so later comparisons against upload stamps and lastSaveTimeStampUtc use the
                    // same value.
                    if (saveGameTimeStampUtc > currentTimeUtc)
                    {
                        Debug.LogWarning("Save game time stamp in future! Correcting to current time...");
                        saveGameTimeStampUtc = currentTimeUtc;
                        saveGameFileInfo.LastWriteTimeUtc = currentTimeUtc;
                        saveGameFileInfo.Refresh();
                    }
                }
                catch (Exception)
                {
                    return SendProfileDataStatus.FileIOError;
                }

                if (Session.Data == null)
                    return SendProfileDataStatus.NotInitialized;

                // activeClientId is the server's record of which client may write this profile;
                // any other client gets Conflict without sending the file.
                if (Session.Data.activeClientId != CurrentClientId)
                    return SendProfileDataStatus.Conflict;

                // The upload happens when any of these holds: the client id is new, nothing was
                // uploaded yet, the last upload was for another profile, or the file is newer.
                // Example: last uploaded stamp 10:00 and file 10:05 uploads; file still at 10:00
                // skips and returns OK.
                if (isNewClientId || NetworkData.Data.uploadedFileTimeStamps == null ||
                    NetworkData.Data.profileId != NetworkData.Data.uploadedFileTimeStamps.profileId ||
                    saveGameTimeStampUtc > NetworkData.Data.uploadedFileTimeStamps.fileTimeStamp)
                {
                    var request = new PostProfileRequest(profileId, NetworkData.Data.levelMeta,
                        NetworkData.Data.experienceMeta, saveGameFileInfo);
                    var response = await NetworkCore.SendAsync(request);
                    var status = response.Status;
                    // The request fills in its timestamps while it runs, so they are read back
                    // after the send completes.
                    var fileTimeStamp = request.TimeStamps;
                    if (!response.IsOk)
                        return (SendProfileDataStatus)response.ErrorCode;
                    NetworkData.Data.SetUploadedFileTimeStamps(fileTimeStamp);
                    // If the new stamps cannot be saved, the upload is reported as NotInitialized
                    // even though the server already has the file.
                    if (!NetworkData.TrySave())
                        return SendProfileDataStatus.NotInitialized;
                    // The first successful upload ends the new-client state, so later startups use
                    // the existing-client rules.
                    isNewClientId = false;
                    return status;
                }
            }

            return SendProfileDataStatus.OK;
        }

        /// <summary>
        /// Downloads into a ".tmp" sibling first; the real file is replaced only after the server
        /// answers OK. For "save.dat", the download goes to "save.dat.tmp" and the old file is kept
        /// as "save.dat.last".
        /// </summary>
        private async Task<GetProfileDataStatus> TryDownloadSaveFromServerAsync(FileInfo saveGameFileInfo)
        {
            Log("TryDownloadSaveFromServerAsync");

            // download save from server
            var tempSaveGameFileInfo = new FileInfo(saveGameFileInfo.FullName + ".tmp");
            try
            {
                // A leftover temp file from an earlier attempt is removed so the request writes a
                // fresh file.
                if (tempSaveGameFileInfo.Exists)
                    tempSaveGameFileInfo.Delete();
            }
            catch (Exception)
            {
                return GetProfileDataStatus.FileIOError;
            }
            var request = new GetProfileRequest(NetworkData.Data.profileId, tempSaveGameFileInfo);
            var response = await NetworkCore.SendAsync(request);
            var status = response.Status;
            var fileTimeStamps = request.TimeStamps;
            if (status == GetProfileDataStatus.OK)
            {
                try
                {
                    // Try local backup
                    if (saveGameFileInfo.Exists)
                    {
                        // The current save is committed to the ".last" backup before the
                        // downloaded file takes its place.
                        FileHelpers.SafeCommitFile(saveGameFileInfo.FullName, saveGameFileInfo.FullName + ".last", null);
                    }
                    FileHelpers.SafeCommitFile(tempSaveGameFileInfo.FullName, saveGameFileInfo.FullName, null);
                    saveGameFileInfo.Refresh();

                    Debug.LogFormat("Downloaded file real TS: {0}, TS data: '{1}'", saveGameFileInfo.LastWriteTimeUtc.ToString("o"), fileTimeStamps.ToString());
                    // Recording the download and clearing the upload stamps lets the next startup
                    // recognise the unchanged file. The null upload stamps also make the next
                    // upload check send the file.
                    NetworkData.Data.SetDownloadedFileTimeStamps(fileTimeStamps);
                    NetworkData.Data.SetUploadedFileTimeStamps(null);
                    if (!NetworkData.TrySave())
                        status = GetProfileDataStatus.NotInitialized;
                }
                catch (Exception)
                {
                    // On a file error, the downloaded stamps are cleared so a half-replaced file
                    // can never match the no-action rule at next startup.
                    NetworkData.Data.SetDownloadedFileTimeStamps(null);
                    NetworkData.TrySave();
                    status = GetProfileDataStatus.FileIOError;
                }
            }
            else
            {
                PersistentCore.instance.Analytics.GameEvent("SaveGame Download Failed", "Status", status.ToString());
            }
            
            return status;
        }

        /// <summary>
        /// Loops until cancelled or until the tracked file is gone or cleared after a conflict.
        /// Each pass waits for a notification plus a newer file write, then logs in and uploads.
        /// Uploads are spaced by the configured rate unless forced.
        /// </summary>
        private async Task InGameSaveUploadJob(CancellationToken token)
        {
            // Baseline for the "file is newer" test. With no file yet, MinValue makes the first
            // real write count as newer.
            var lastSaveTimeStampUtc = mainSaveGameFileInfo.Exists ? mainSaveGameFileInfo.LastWriteTimeUtc : DateTime.MinValue;
            // Both rates are in seconds of Time.time and are raised to at least 1. Example: a
            // configured 0.5 becomes 1.0, and 30 stays 30; a NaN value also becomes 1.0, because
            // the comparison fails.
            var nextUploadDelay = !(NetworkSettings.Data.saveGameUploadRate > 1.0f) ? 1.0f : NetworkSettings.Data.saveGameUploadRate;
            var nextUploadDelayOnFailure = !(NetworkSettings.Data.saveGameUploadRateAfterFailure > 1.0f) ? 1.0f : NetworkSettings.Data.saveGameUploadRateAfterFailure;
            var gameWasModifiedNextTimestamp = Time.time; // cannot save immediately in case we're sending network request somewhere in another place of the code
            await 0;

            // The job waits for the configured startup delay before its first check, and returns
            // if cancelled during it.
            await NetworkSettings.Data.saveUploadJobStartupDelay;
            if (token.IsCancellationRequested)
            {
                return;
            }

            Debug.Log("Starting in-game save upload routine...");

            if (!mainSaveGameFileInfo.Exists)
            {
                Debug.Log("No save game file exists yet, will wait until it appears...");

                // Waits until a save has been both notified and written to disk, checking the
                // token on each pass.
                while (!saveGameUpdateNotified || !mainSaveGameFileInfo.Exists)
                {
                    await 0;
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                }
            }

            while (true)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                if (mainSaveGameFileInfo == null || !mainSaveGameFileInfo.Exists)
                    break;

                // Keeps waiting while the file exists and any of these holds: no notification yet,
                // not forced and the rate delay not over, or the file is not newer than the last
                // upload. Example: a success at time 100 with a rate of 30 allows the next
                // unforced upload at 130.
                while (mainSaveGameFileInfo != null && mainSaveGameFileInfo.Exists &&
                       (!saveGameUpdateNotified ||
                        (!forceImmediateSaveGameUpdate && !(Time.time >= gameWasModifiedNextTimestamp)) ||
                        !(mainSaveGameFileInfo.LastWriteTimeUtc.ToUniversalTime() > lastSaveTimeStampUtc)))
                {
                    await 0;
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                }

                if (mainSaveGameFileInfo == null || !mainSaveGameFileInfo.Exists)
                    break;

                // Both flags are cleared before login, so a failed login needs a new notification
                // before the next attempt, and a forced request is not carried over.
                saveGameUpdateNotified = false;
                Log("Game file modified and time until next save is passed. Trying to upload save game...");

                var forcedUpdated = forceImmediateSaveGameUpdate;
                forceImmediateSaveGameUpdate = false;

                var loginStatus = await Session.Login(false, false, false);
                if (loginStatus != LoginStatus.OK)
                {
                    // A failed login applies the failure rate before the next attempt.
                    gameWasModifiedNextTimestamp = Time.time + nextUploadDelayOnFailure;
                    continue;
                }

                var saveUploadStatus = await TryUploadSaveToServerAsync(mainSaveGameFileInfo);
                if (saveUploadStatus == SendProfileDataStatus.OK)
                {
                    Log("Save Game successfully uploaded. Waiting for next update...");
                    // The throttle restarts from now, and the baseline moves to the uploaded
                    // file's write time so an unchanged file is not sent again.
                    gameWasModifiedNextTimestamp = Time.time + nextUploadDelay;

                    if (mainSaveGameFileInfo != null)
                    {
                        mainSaveGameFileInfo.Refresh();
                        lastSaveTimeStampUtc = mainSaveGameFileInfo.LastWriteTimeUtc.ToUniversalTime();
                    }
                }
                else
                {
                    if (saveUploadStatus == SendProfileDataStatus.Conflict)
                    {
                        // Clearing the file info makes the loop exit at its next check. The
                        // restart window's confirm button schedules a full reload.
                        mainSaveGameFileInfo = null;
                        PersistentCore.instance.Analytics.GameEvent("Save Upload Conflict: In-Game", "ProfileID", profileId);
                        PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessage(
                            Loc.Get("InGameSyncSaveConflictHeader"), Loc.Get("InGameSyncSaveConflictMessage"),
                            () => PersistentCore.ScheduleFullReload(), Loc.Get("idRestart"),
                            null, "Cancel", ModalConfirmWindow.IconType.Default);
                    }
                    else
                    {
                        Debug.LogWarningFormat("Failed to upload save game. Error: {0}. Waiting for next update...", saveUploadStatus);
                        gameWasModifiedNextTimestamp = Time.time + nextUploadDelayOnFailure;

                        if (mainSaveGameFileInfo != null)
                        {
                            mainSaveGameFileInfo.Refresh();
                        }

                        // A forced upload that failed stays forced, so it retries as soon as a new
                        // notification arrives, without waiting for the failure delay.
                        if (forcedUpdated)
                        {
                            forceImmediateSaveGameUpdate = true;
                        }
                    }
                }
            }

            Debug.LogWarning("In-game save upload routine will exit, unrecoverable error (conflict or no save game file exists)...");
            // Clearing the task reference lets StartInGameJobs start a new job later.
            inGameSaveUploadTask = null;
        }

        /// <summary>
        /// Shows a window for statuses shared by all requests. The outdated version window offers
        /// an update (which opens the store page and quits) alongside continue. Too-high version
        /// and maintenance offer continue or quit. Others offer continue, plus retry when onRetry
        /// is given.
        /// </summary>
        private void ReportGenericError(GenericNetworkStatus status, string customMessage, Action onContinue, Action onRetry = null)
        {
            PersistentCore.instance.Analytics.GameEvent("Modal Window: " + nameof(GenericNetworkStatus), "Status", status.ToString());
            // Keys are built from the enum name and value, for example
            // "GenericNetworkStatusServerMaintenanceHeader".
            var header = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Header");
            string message;
            switch (status)
            {
                case GenericNetworkStatus.OutdatedVersion:
                    message = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Message", customMessage);
                    PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessage(header, message, () =>
                    {
                        PersistentCore.instance.OpenApplicationMarketPage();
                        PersistentCore.Quit(false);
                    }, Loc.Get("UpdateGameButton"), onContinue, Loc.Get("idContinue"), ModalConfirmWindow.IconType.Default);
                    break;
                case GenericNetworkStatus.TooHighVersion:
                    message = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Message", customMessage);
                    PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessage(header, message, onContinue, Loc.Get("idContinue"), () =>
                    {
                        PersistentCore.Quit(false);
                    }, Loc.Get("idQuitGame"), ModalConfirmWindow.IconType.Default);
                    break;
                case GenericNetworkStatus.ServerMaintenance:
                    // The maintenance text also takes the maintenance message from the core's boot
                    // data as an extra format argument.
                    message = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Message", customMessage, NetworkCore.NetBootData.maintenanceMessage);
                    PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessage(header, message, onContinue, Loc.Get("idContinue"), () =>
                    {
                        PersistentCore.Quit(false);
                    }, Loc.Get("idQuitGame"), ModalConfirmWindow.IconType.Default);
                    break;
                default:
                    message = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Message", customMessage);
                    // NetworkUnavailable and ConnectionFailed get the no-connection icon; every
                    // other default status uses the default icon.
                    if (onRetry != null)
                        PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessage(header, message, onContinue, Loc.Get("idContinue"), onRetry, Loc.Get("idRetry"),
                            status == GenericNetworkStatus.NetworkUnavailable ||
                            status == GenericNetworkStatus.ConnectionFailed
                                ? ModalConfirmWindow.IconType.NoConnection
                                : ModalConfirmWindow.IconType.Default);
                    else
                        PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessage(header, message, onContinue,
                            Loc.Get("idContinue"), null, string.Empty,
                            status == GenericNetworkStatus.NetworkUnavailable ||
                            status == GenericNetworkStatus.ConnectionFailed
                                ? ModalConfirmWindow.IconType.NoConnection
                                : ModalConfirmWindow.IconType.Default);
                    break;
            }
        }

        /// <summary>
        /// Status enums share one numeric convention: values of zero or below are read as the
        /// same-numbered GenericNetworkStatus and sent to ReportGenericError. Positive values use
        /// keys built from the enum's own type name and value.
        /// </summary>
        private void ReportError<TStatus>(TStatus status, string customMessage, Action onContinue, Action onRetry = null) where TStatus : struct, IConvertible
        {
            var statusValue = Convert.ToInt32(status);
            if (statusValue <= 0)
            {
                ReportGenericError((GenericNetworkStatus)statusValue, customMessage, onContinue, onRetry);
                return;
            }
            PersistentCore.instance.Analytics.GameEvent("Modal Window: " + typeof(TStatus).Name, "Status", status.ToString());
            var header = Loc.Get($"{typeof(TStatus).Name}{status}Header");
            var message = Loc.Get($"{typeof(TStatus).Name}{status}Message", customMessage);
            // Without onRetry, the second button reads "Cancel" and has no action attached, so
            // only continue resolves the caller's task.
            if (onRetry != null)
                PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessage(header, message, onContinue, Loc.Get("idContinue"), onRetry, Loc.Get("idRetry"), ModalConfirmWindow.IconType.Default);
            else
                PersistentCore.instance.modalConfirmWindow.QueueModalConfirmMessage(header, message, onContinue, Loc.Get("idContinue"), null, "Cancel", ModalConfirmWindow.IconType.Default);
        }

        /// <summary>
        /// Turns the window into a Task. Continue resolves true and retry (offered only with
        /// showRetry) resolves false. When silent, it returns false at once without showing
        /// anything.
        /// </summary>
        private Task<bool> ReportErrorAsync<TStatus>(TStatus status, string customMessage, bool showRetry = false, bool silent = false) where TStatus : struct, IConvertible
        {
            if (silent)
            {
                return Task.FromResult(false);
            }

            var tcs = new TaskCompletionSource<bool>();
            ReportError(
                status,
                customMessage,
                () => tcs.SetResult(true),
                !showRetry
                    ? (Action)null
                    : () => tcs.SetResult(false)
            );
            return tcs.Task;
        }

        /// <summary>
        /// Prefixes messages with an orange rich-text tag so this controller's lines stand out in
        /// the Unity console.
        /// </summary>
        private void Log(string message)
        {
            UnityEngine.Debug.Log( $"<color=orange>xNet:</color> {message}" );
        }

    }

}
