/*
 * Keeps a local cache of friends and possible friends pulled from the game server, and pushes
 * friend lists from logged-in social networks up to that server. Initialize wires the login-state
 * and expiry signals and must run first, since it creates the network queue.
 * RefreshFriendsFromServer rebuilds the cache, refreshes avatars, dispatches SocialFriendsUpdated
 * and schedules the next FriendsExpired, whose listener refreshes again, which makes a periodic
 * cycle. The sync coroutine is started by StartInGameJobs or by a successful social login. It
 * alternates between server refreshes and draining the queue of network types. Follow and Unfollow
 * call the server and refresh the cache when it accepts.
 */
namespace GalraLio.MyGym.Core.Network.Friends
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Data;
    using SocialAPI;
    using SocialAPI.Networks;
    using Strange.Entities;
    using Strange.Signals;
    using UnityEngine;
    using Requests;
    using Requests.Social;
    using Shared;

    public class NetworkFriendsManager : IFriendsManager
    {
        [Inject]
        public ISocialManager SocialManager { get; set; }

        [Inject]
        public INetworkController NetworkController { get; set; }

        [Inject]
        public SocialNetworkStateChanged SocialNetworkStateChanged { get; set; }

        [Inject]
        public SocialFriendsUpdated SocialFriendsUpdated { get; set; }

        [Inject]
        public FollowerChanged FollowerChanged { get; set; }

        [Inject]
        public FriendsExpired FriendsExpired { get; set; }

        [Inject("Global")]
        public SignalScheduler SignalScheduler { get; set; }

        [Inject("Global")]
        public Strange.ICoroutineProvider Coroutiner { get; set; }

        [Inject]
        public AvatarLoader AvatarLoader { get; set; }

        [Inject]
        public Constraints Constraints { get; set; }

        /// <summary>
        /// Counts cached entries marked Followee, or gives -1 when the cache is null.
        /// </summary>
        public int TotalFollowers => cachedFriends?.Count(player => player.Type == PlayerType.Followee) ?? -1;

        /// <summary>
        /// Compared against Constraints.FollowersLimit: with a limit of 50 and 50 Followee entries
        /// this is false.
        /// </summary>
        public bool CanAddMoreFollowers => cachedFriends.Count(player => player.Type == PlayerType.Followee) < Constraints.FollowersLimit;

        /// <summary>
        /// Set on each successful possible-friends fetch to the moment the next FriendsExpired
        /// signal is scheduled.
        /// </summary>
        public DateTime NextRefreshTime { get; private set; }

        /// <summary>
        /// Handle of the running sync coroutine. Non-null means a run is in progress, which
        /// StartSyncFriendsJob checks so it does not start a second one.
        /// </summary>
        private IEnumerator syncFriendsJob;
        private IEnumerator loadAvatarsJob;
        /// <summary>
        /// Network types still to be compared and uploaded. Initialize fills it with every
        /// registered type, each successful login adds to it, and the sync coroutine consumes it
        /// from the front.
        /// </summary>
        private List<NetworkType> networksToUpdateQueue;
        /// <summary>
        /// Replaced as a whole on every refresh. Dispatches send a ToList copy, so listeners cannot
        /// alter the cache.
        /// </summary>
        private List<Player> cachedFriends = new List<Player>();
        /// <summary>
        /// Any value other than OK makes the sync coroutine fetch from the server on its next pass.
        /// </summary>
        private GetFriendsStatus lastGetFriendsStatus;
        /// <summary>
        /// Seconds to wait after the first frame before the sync coroutine does any work. Zero or a
        /// negative value skips the wait.
        /// </summary>
        public float inGameSyncFriendsJobStartupDelay = 0.05f;

        public void Initialize()
        {
            SocialNetworkStateChanged.AddListener(OnSocialManagerLoginStateChanged);
            // Each expiry triggers a full refresh, which in turn schedules the next expiry.
            FriendsExpired.AddListener(() => { RefreshFriendsFromServer(); });

            networksToUpdateQueue = SocialManager.allRegisteredNetworkTypes.ToList();
        }

        void IFriendsManager.StartInGameJobs()
        {
            StartSyncFriendsJob();
        }

        public void FriendsRequested()
        {
            // Sends a copy of whatever is cached, without contacting the server.
            if (cachedFriends != null)
                SocialFriendsUpdated.Dispatch(cachedFriends.ToList());
        }

        public async void Follow(Player player)
        {
            // The player's type and the signals change only when the server accepts the request.
            var response = await NetworkController.FollowAsync(player.ProfileId);
            if (response.IsOk)
            {
                player.Type = PlayerType.Followee;
                RefreshFriendsFromServer();
                FollowerChanged.Dispatch(player);
            }
        }

        public async Task Unfollow(Player player)
        {
            // The player leaves the cache before the request is sent. The refresh after a
            // successful response rebuilds the whole cache from the server.
            cachedFriends.Remove(player);

            var response = await NetworkController.UnfollowAsync(player.ProfileId);
            if (response.IsOk)
            {
                player.Type = PlayerType.Stranger;
                RefreshFriendsFromServer();
                FollowerChanged.Dispatch(player);
            }
        }

        /// <summary>
        /// Returns the raw friends result so the sync coroutine can compare the server's network
        /// links and friend ids with each social network.
        /// </summary>
        private async Task<(GetFriendsStatus status, NetworkInfo[] networks, FriendInfo[] friends)> RefreshFriendsFromServer()
        {
            var result = await NetworkController.GetFriendsAsync(true);

            // A null friend array yields an empty cache rather than null.
            cachedFriends = result.friends?.Select(info => new Player(info)).ToList() ?? new List<Player>();

            var possibleFriendsResponse = await NetworkController.GetPossibleFriendsAsync();
            if (possibleFriendsResponse.IsOk)
            {
                cachedFriends.AddRange(possibleFriendsResponse.Result.records.Select(info => new Player(info)).ToList());
                // Expiry is clamped to at least 30 seconds and padded by 2: secondsTillExpire 10
                // gives a refresh in 32 s, and 120 gives 122 s.
                var refreshTime = Mathf.Max(30f,
                    possibleFriendsResponse.Result.secondsTillExpire);
                NextRefreshTime = DateTime.UtcNow + TimeSpan.FromSeconds(refreshTime + 2f);
                SignalScheduler.Schedule<FriendsExpired>(NextRefreshTime, true);
            }

            // Avatars are refreshed for every cached entry, including the possible friends
            // appended above.
            foreach (var friend in cachedFriends)
            {
                AvatarLoader.RefreshAvatarFor(friend);
            }

            SocialFriendsUpdated.Dispatch(cachedFriends.ToList());

            return result;
        }

        private void OnSocialManagerLoginStateChanged(NetworkType network, LoginResult result)
        {
            Debug.Log("[Social] state changed!");
            if (result == LoginResult.SUCCESS)
            {
                // Union keeps each network type only once, even if the same network logs in
                // repeatedly.
                networksToUpdateQueue = networksToUpdateQueue.Union(new[] {network}).ToList();
                // Does nothing while a run is active; that run drains the new entry from the
                // shared queue.
                StartSyncFriendsJob();
            }
        }

        private IEnumerator InGameSyncFriendsJob()
        {
            var socialManager = SocialManager;
            // Waits one frame before starting.
            yield return null;

            if (inGameSyncFriendsJobStartupDelay > 0)
                yield return new WaitForSeconds(inGameSyncFriendsJobStartupDelay);

            Debug.Log("Starting in-game friends synchronization background routine...");
            var busy = false;
            var stopJob = false;
            NetworkInfo[] socialNetworksFromServer = null;
            FriendInfo[] socialNetworkFriendsFromServer = null;

            // Each pass may refetch from the server and then drains the queue. The run ends when
            // the queue is empty at the check below, or when a link conflict sets stopJob.
            while (!stopJob)
            {
                // Refetches after a failed or missing fetch, or after a successful upload has
                // reset the status below.
                if (lastGetFriendsStatus != GetFriendsStatus.OK)
                {
                    StopLoadAvatarsJob();

                    Debug.Log("Friends Sync: Trying to get friends from server...");
                    var response = RefreshFriendsFromServer();
                    Debug.LogFormat("Friends Sync: Got friends from server. Result: {0}.", GetFriendsStatus.OK);
                    // Polls each frame until the task completes, so reading Result afterwards does
                    // not block.
                    yield return new WaitWhile(() => !response.IsCompleted);
                    socialNetworkFriendsFromServer = response.Result.friends;
                    socialNetworksFromServer = response.Result.networks;
                    lastGetFriendsStatus = response.Result.status;
                }

                // With nothing queued the run ends here. On the pass after an upload, this is
                // where it normally stops.
                if (networksToUpdateQueue.Count == 0)
                    break;

                var someSocialNetworkUpdated = false;
                while (!stopJob && networksToUpdateQueue.Count > 0)
                {
                    // Takes the oldest queued type first.
                    var networkType = networksToUpdateQueue[0];
                    networksToUpdateQueue.RemoveAt(0);

                    var network = socialManager.GetNetwork(networkType);
                    if (network != null && network.GetNetworkState() == NetworkState.LoggedIn)
                    {
                        Debug.LogFormat("Friends Sync: Trying to get friends from social network {0}...", networkType);
                        // busy is set before GetFriends and cleared in its callback. The nested
                        // upload sets it again before that callback returns, so the WaitWhile
                        // below holds until both callbacks finish.
                        busy = true;
                        network.GetFriends(delegate(NetworkType netType, bool getSuccess, UserData[] socialNetworkUsers)
                        {
                            busy = false;
                            Debug.LogFormat("Friends Sync: Got friends from social network {0}. Result: {1}, Users: {2}", networkType, getSuccess, socialNetworkUsers == null ? "null" : socialNetworkUsers.Length.ToString());
                            if (getSuccess && socialNetworkUsers != null)
                            {
                                // Both id lists are sorted so the comparison ignores order:
                                // network ids b,a and server ids a,b both become a,b and match.
                                var socialNetworkFriends = socialNetworkUsers.Length <= 0 ? new string[0] :
                                    socialNetworkUsers.Select(n => n.userID).OrderBy(x => x).ToArray();

                                var linkedNetworkFromServer = socialNetworksFromServer?.FirstOrDefault(x => x.network == networkType);

                                // Only server-stored friend ids recorded for this same network are
                                // compared. A null server array counts as empty.
                                var socialNetworkFriendsFromServerFiltered = socialNetworkFriendsFromServer?
                                    .Where(x => x.network == networkType)
                                    .Select(x => x.networkId)
                                    .OrderBy(x => x)
                                    .ToArray() ?? new string[0];

                                var selfDataFromNetwork = network.GetSelfUserData();
                                if (selfDataFromNetwork != null)
                                {
                                    // Uploads when the server has no link for this network, or
                                    // when the name, user id or friend ids differ. An empty email
                                    // from the network is not compared.
                                    if (linkedNetworkFromServer == null ||
                                        socialNetworkFriendsFromServerFiltered == null ||
                                        selfDataFromNetwork.name != linkedNetworkFromServer.name ||
                                        selfDataFromNetwork.email != string.Empty && selfDataFromNetwork.email != linkedNetworkFromServer.email ||
                                        selfDataFromNetwork.userID != linkedNetworkFromServer.networkId ||
                                        !socialNetworkFriendsFromServerFiltered.SequenceEqual(socialNetworkFriends))
                                    {
                                        Debug.LogFormat("Friends Sync: Trying to send friends for network {0} to our server...", networkType);
                                        busy = true;
                                        // An empty network email falls back to the email the
                                        // server already holds, or to an empty string when no link
                                        // exists.
                                        PersistentCore.instance.networkController.SendFriends(networkType.ToString(),
                                            selfDataFromNetwork.userID,
                                            selfDataFromNetwork.name,
                                            selfDataFromNetwork.email != string.Empty
                                                ? selfDataFromNetwork.email
                                                : linkedNetworkFromServer == null
                                                    ? string.Empty
                                                    : linkedNetworkFromServer.email,
                                            socialNetworkFriends == null ? new string[0] : socialNetworkFriends,
                                            true,
                                            delegate(SendFriendsStatus sendStatus,
                                                GenericResponseStatus linkStatus, LinkSocialNetworkAction linkAction)
                                            {
                                                busy = false;
                                                Debug.LogFormat("Friends Sync: Finished sending friends for network {0} to our server. Send Result: {1}, Link Result: {2}.",
                                                    networkType, sendStatus, linkStatus);
                                                // A successful upload makes the next pass refetch
                                                // from the server, so the comparison baseline
                                                // reflects the new data.
                                                if (sendStatus == SendFriendsStatus.OK)
                                                {
                                                    someSocialNetworkUpdated = true;
                                                }
                                                else if (sendStatus == SendFriendsStatus.Conflict)
                                                {
                                                    // This conflict outcome ends the whole run. Networks
                                                    // still in the queue stay there for a later run.
                                                    if (linkStatus == GenericResponseStatus.Ok && linkAction == LinkSocialNetworkAction.LINK_SUCCESS_WE_DONT_NEED_APPLY_SOCIAL_DATA_TO_OUR_ACCOUNT)
                                                    {
                                                        stopJob = true;
                                                    }
                                                }
                                            });
                                    }
                                    else
                                    {
                                        Debug.LogFormat("Friends Sync: No need to send data for social network {0}, it's same as on our server.", networkType);
                                    }
                                }
                                else
                                {
                                    Debug.LogErrorFormat("Friends Sync: Failed to sync friends for social network {0}, cannot get info about self!", networkType);
                                }
                            }
                            else
                            {
                                Debug.LogWarningFormat("Friends Sync: Failed to get friends from social network {0}.", networkType);
                            }
                        });

                        yield return new WaitWhile(() => busy);
                    }
                    else
                    {
                        Debug.LogFormat(
                            "Friends Sync: Will not send friends for network {0}, not logged in yet.",
                            networkType);
                    }
                }

                if (someSocialNetworkUpdated)
                {
                    lastGetFriendsStatus = GetFriendsStatus.NotInitialized;
                }
            }
            Debug.Log("In-game friends synchronization background routine finished.");
            // Clearing the handle lets StartSyncFriendsJob start a fresh run on the next login or
            // StartInGameJobs call.
            syncFriendsJob = null;
        }

        /// <summary>
        /// Stops the tracked avatar coroutine if there is one. Called before each server refetch.
        /// </summary>
        private void StopLoadAvatarsJob()
        {
            if (loadAvatarsJob != null)
            {
                Debug.Log("Canceling avatars download & update routine...");
                Coroutiner.StopCoroutine(loadAvatarsJob);
                loadAvatarsJob = null;
            }
        }

        /// <summary>
        /// Starts a run only when none is active, so repeated logins do not start two syncs at
        /// once.
        /// </summary>
        private void StartSyncFriendsJob()
        {
            if (syncFriendsJob == null)
            {
                Debug.Log("Queuing to start friends sync background routine...");

                syncFriendsJob = InGameSyncFriendsJob();
                Coroutiner.StartCoroutine(syncFriendsJob);
            }
        }
    }
}
