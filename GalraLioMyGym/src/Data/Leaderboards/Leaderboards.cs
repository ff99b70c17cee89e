using System;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Logic.PlayerProfile;
using UnityEngine;

namespace GalraLio.MyGym.Data.Leaderboards
{
    /// <summary>
    /// Loads leaderboard pages from the server and announces each one with
    /// LeaderboardUpdatedSignal: null when the request failed, a page marked
    /// notConnectedToLeaderboard when the player has no social profile.
    /// </summary>
    [Implements]
    public class Leaderboards
    {
        public const string DefaultLeaderboardId = "fitpoints";

        /// <summary>The player level from which the leaderboards open: they are open from the start.</summary>
        public const int LeaderboardsUnlockLevel = 0;

        [Inject] public IServerApi ServerApi { get; set; }
        [Inject] public LeaderboardUpdatedSignal LeaderboardUpdated { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        public int UnlockLevel => LeaderboardsUnlockLevel;

        public bool IsLocked => PlayerProfile != null && PlayerProfile.level < UnlockLevel;

        public async void RequestLeaderboard(int firstPlace, bool friendsOnly)
        {
            int index = Math.Max(1, firstPlace);
            LeaderboardData data = null;
            try
            {
                var response = await ServerApi.GetLeaderboardAsync(index, friendsOnly, DefaultLeaderboardId);
                if (response != null && response.Status == GetLeaderboardStatus.NoSocialProfile)
                {
                    data = new LeaderboardData { firstIndex = index, isFriendsOnly = friendsOnly, notConnectedToLeaderboard = true };
                }
                else if (response != null && response.IsOk && response.Result != null)
                {
                    data = new LeaderboardData
                    {
                        records = response.Result.records ?? new LeaderboardRecord[0],
                        myRecord = response.Result.myRecord,
                        firstIndex = index,
                        hasMoreRecords = response.Result.hasMoreRecords,
                        isFriendsOnly = friendsOnly,
                    };
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            LeaderboardUpdated.Dispatch(data);
        }
    }
}
