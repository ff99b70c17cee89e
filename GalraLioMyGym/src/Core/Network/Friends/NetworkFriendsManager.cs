/*
 * Keeps a local list of players built from the server's friends plus its possible friends, and
 * sends copies of that list through the SocialFriendsUpdated signal. Initialize makes the
 * FriendsExpired signal trigger a refresh and then loads once. Each refresh whose possible-friends
 * call succeeds schedules FriendsExpired for NextRefreshTime, so the list keeps reloading on a
 * timer. Follow and Unfollow call the server; on success they change the player's type, reload the
 * list and dispatch FollowerChanged. FriendsRequested serves the cached list when it has entries
 * and loads otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Entities;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.Utils;
using UnityEngine;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Core.Network.Friends
{
    public class NetworkFriendsManager : IFriendsManager
    {
        [Inject] public ISocialManager SocialManager { get; set; }

        [Inject] public IServerApi ServerApi { get; set; }

        [Inject] public SocialNetworkStateChanged SocialNetworkStateChanged { get; set; }
        [Inject] public SocialFriendsUpdated SocialFriendsUpdated { get; set; }
        [Inject] public FollowerChanged FollowerChanged { get; set; }
        [Inject] public FriendsExpired FriendsExpired { get; set; }
        [Inject("Global")] public SignalScheduler SignalScheduler { get; set; }

        [Inject("Global")] public ICoroutineProvider Coroutiner { get; set; }

        [Inject] public AvatarLoader AvatarLoader { get; set; }

        [Inject] public Constraints Constraints { get; set; }
        public DateTime NextRefreshTime { get; private set; }

        /// <summary>
        /// Replaced by a new list on every refresh, so the members below read whichever list is
        /// current when they run.
        /// </summary>
        private List<Player> cachedFriends = new List<Player>();

        public List<Player> Friends => cachedFriends.ToList();
        /// <summary>
        /// Counts players typed Followee. The -1 branch needs a null list, which the initializer
        /// and the refresh's empty-list fallback rule out.
        /// </summary>
        public int TotalFollowers => cachedFriends?.Count(player => player.Type == PlayerType.Followee) ?? -1;

        /// <summary>
        /// With a limit of 50, 49 followees gives true and 50 gives false.
        /// </summary>
        public bool CanAddMoreFollowers => cachedFriends.Count(player => player.Type == PlayerType.Followee)
                                           < Constraints.FollowersLimit;


        public void Initialize()
        {
            FriendsExpired.AddListener(() => RefreshFriendsFromServer());

            RefreshFriendsFromServer();
        }

        public void FriendsRequested()
        {
            // A non-empty cache is sent straight away as a copy. An empty one, whether never
            // loaded or truly empty, causes a server round trip on every call.
            if (cachedFriends.Any())
            {
                SocialFriendsUpdated.Dispatch(cachedFriends.ToList());
            }
            else
            {
                RefreshFriendsFromServer();
            }
        }

        public async void Follow(Player player)
        {
            var res = await ServerApi.FollowAsync(player.ProfileId);
            if (res.IsOk)
            {
                player.Type = PlayerType.Followee;
                RefreshFriendsFromServer();

                FollowerChanged.Dispatch(player);
            }
        }

        public async Task Unfollow(Player player)
        {
            // make it UI available for immediate optimistic UI behaviour
            cachedFriends.Remove(player);

            // The player was already dropped from the cache above, so readers see it gone during
            // the call. If the server call fails, it stays out until the next refresh rebuilds the
            // list.
            var res = await ServerApi.UnfollowAsync(player.ProfileId);
            if (res.IsOk)
            {
                player.Type = PlayerType.Stranger;
                RefreshFriendsFromServer();

                FollowerChanged.Dispatch(player);
            }
        }

        public async Task<(GetFriendsStatus, FriendInfo[])> RefreshFriendsFromServer()
        {
            Debug.Log("Refreshing friends...");

            var result = await ServerApi.GetFriendsAsync(true);

            cachedFriends = result.Item2?.Select(info => new Player(info)).ToList() ?? new List<Player>();

            ApiResponse<GenericResponseStatus, PossibleFriendsResponseData>
                possibleFriends = await ServerApi.GetPossibleFriendsAsync();
            if (possibleFriends.IsOk)
            {
                cachedFriends.AddRange(possibleFriends.Result.records.Select(info => new Player(info)).ToList());

                // A server value of 10 becomes 30, giving a refresh 32 seconds from now; a value
                // of 120 gives 122 seconds.
                var secondsTillExpire =
                    Mathf.Max(30f, possibleFriends.Result.secondsTillExpire); // minimal 30 seconds trottle
                NextRefreshTime = DateTime.UtcNow + TimeSpan.FromSeconds(secondsTillExpire + 2f); // 2 seconds reserved

                SignalScheduler.Schedule<FriendsExpired>(NextRefreshTime, true);
            }

            foreach (var friend in cachedFriends)
            {
                AvatarLoader.RefreshAvatarFor(friend);
            }

            SocialFriendsUpdated.Dispatch(cachedFriends.ToList());


            return result;
        }
    }
}
