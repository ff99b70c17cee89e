/*
 * Base for every social network: it holds a State, optional-feature flags, injected server and
 * signal services, and the LoginAndSync flow that links a network account to the game profile on
 * the server. Subclasses provide login and user data. InitializeAsync must succeed before State
 * leaves Unitialized. LoginAndSync runs consent, login, user data and server status in turn. It
 * then links the account, accepts an existing link or resolves a conflict, and only a finished
 * sync dispatches the state change and starts the friends sync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using GalraLio.MyGym.Logic.PlayerProfile;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social.Networks
{
    public abstract class SocialNetwork
    {
        public abstract SocialNetworkType Type { get; }

        /// <summary>
        /// Unitialized until InitializeAsync succeeds; after that it moves among LoggedOut,
        /// Syncing, LoggedIn and LoggedInAndSynced as LoginAndSync sets it.
        /// </summary>
        public SocialNetworkState State { get; protected set; } = SocialNetworkState.Unitialized;

        [Inject]
        public IServerApi ServerApi { get; set; }

        [Inject]
        public LocallySavedData LocallySavedData { get; set; }

        [Inject]
        public ISocialConflictSolver SocialConflictSolver { get; set; }

        [Inject]
        public SocialNetworkStateChanged SocialNetworkStateChanged { get; set; }

        [Inject]
        public FriendsExpired FriendsExpired { get; set; }

        public virtual bool SupportsFriends => false;
        public virtual bool SupportsAchievements => false;
        public virtual bool SupportsScores => false;
        public virtual bool LoginAsynchronously => false;
        public virtual bool AutoLogin => false;

        /// <summary>
        /// State becomes LoggedOut only on a true result; a failed initialization leaves State
        /// unchanged.
        /// </summary>
        public async Task<bool> InitializeAsync()
        {
            var initializationResult = await InitializeInternalAsync();
            if (initializationResult)
            {
                State = SocialNetworkState.LoggedOut;
            }

            return initializationResult;
        }

        protected virtual async Task<bool> InitializeInternalAsync()
        {
            return true;
        }

        public virtual async Task<bool> NeedRelogin(IPlayerProfileManager profile)
        {
            return false;
        }

        /// <summary>
        /// Networks that support a feature override these methods. The defaults throw, so the
        /// matching Supports flag tells whether a call is usable.
        /// </summary>
        public virtual Task<UserData[]> GetFriends()
        {
            throw new Exception($"Social Network {Type} does not support Friends");
        }

        public virtual void ReportScore(long score, string leaderboardId)
        {
            throw new Exception($"Social Network {Type} does not support Achievements");
        }

        public virtual void ReportAchievement(string achievementId, float progressPercents)
        {
            throw new Exception($"Social Network {Type} does not support Achievements");
        }

        protected abstract Task<bool> TryLoginAsync();
        public abstract Task<UserData> GetUserDataAsync();

        /// <summary>
        /// Without consent nothing changes, and a call made while another is in the Syncing state
        /// returns at once. Login or user-data failures put State back to LoggedOut.
        /// </summary>
        public async Task LoginAndSync(IUserLegal userLegal)
        {
            UnityEngine.Debug.Log($"Trying to login to {Type}");
            var hasConsent = await userLegal.TryGetConsentToProcessPersonalDataAsync();
            if (!hasConsent)
            {
                return;
            }

            if (State == SocialNetworkState.Syncing)
            {
                return;
            }

            State = SocialNetworkState.Syncing;

            var login = await TryLoginAsync();

            if (!login)
            {
                UnityEngine.Debug.LogWarning($"Failed to login to {Type}, aborting");
                State = SocialNetworkState.LoggedOut;
                return;
            }

            UnityEngine.Debug.LogWarning($"Social ({Type}): login successful, fetching user data");

            var data = await GetUserDataAsync();

            if (data == null)
            {
                UnityEngine.Debug.LogWarning($"Social: error during fetching user data, aborting");
                State = SocialNetworkState.LoggedOut;
                return;
            }

            var idInNetwork = data.userId;

            // Server failures from here on leave State at LoggedIn rather than LoggedOut: the
            // network login holds, but the profile is not synced.
            var response = await ServerApi.GetSocialStatus(Type, idInNetwork, detailedResponse: false);

            if (!response.IsOk)
            {
                UnityEngine.Debug.LogWarning($"Failed to sync {Type} with server, aborting");
                State = SocialNetworkState.LoggedIn;
                return;
            }

            var result = response.Result;

            // An account the server has no profile for is linked to the current profile, along
            // with its display name.
            if (!result.IsLinked)
            {
                var linkResponse = await ServerApi.LinkSocialNetworkAsync(Type, idInNetwork, data.name);

                if (linkResponse.IsOk)
                {
                    CompleteSyncing();
                }
                else
                {
                    State = SocialNetworkState.LoggedIn;
                }

                return;
            }

            // Already linked to the local profile, so there is nothing to resolve.
            if (result.Id == LocallySavedData.ProfileId)
            {
                CompleteSyncing();
                return;
            }

            UnityEngine.Debug.Log($"result ID: {result.Id}, my ID: {LocallySavedData.ProfileId}");

            // Linked to another profile: the detailed status carries that profile's raw save,
            // which goes to the conflict solver before syncing completes.
            var detailedResponse = await ServerApi.GetSocialStatus(Type, idInNetwork, detailedResponse: true);

            if (!detailedResponse.IsOk)
            {
                UnityEngine.Debug.LogWarning($"Failed to sync {Type} with server, aborting");
                State = SocialNetworkState.LoggedIn;
                return;
            }

            await SocialConflictSolver.SolveSocialConflict(Type, detailedResponse.Result.RawSave, idInNetwork);

            CompleteSyncing();
        }

        /// <summary>
        /// Sets LoggedInAndSynced before starting the friends sync and dispatching, so listeners
        /// see the final state; TrySyncFriends runs unawaited.
        /// </summary>
        private void CompleteSyncing()
        {
            State = SocialNetworkState.LoggedInAndSynced;
            TrySyncFriends();
            SocialNetworkStateChanged.Dispatch(Type, State);
        }

        /// <summary>
        /// Runs without being awaited. It sends the ids of all friends to the server and dispatches
        /// FriendsExpired only on a successful reply.
        /// </summary>
        private async void TrySyncFriends()
        {
            if (!SupportsFriends)
            {
                return;
            }

            var friends = await GetFriends();

            var response = await ServerApi.PostFriends(Type,
                friends.Select(data => data.userId)
                    .ToList());

            if (response.IsOk)
            {
                UnityEngine.Debug.Log("Social Networks: friends sync complete");
                FriendsExpired.Dispatch();
            }
        }

        public virtual void SignOut()
        {
        }
    }
}
