using GalraLio.MyGym.Core.Network;

namespace GalraLio.MyGym.Data.Leaderboards
{
    /// <summary>One loaded page of a leaderboard, as the leaderboard window shows it.</summary>
    public class LeaderboardData
    {
        public LeaderboardRecord[] records = new LeaderboardRecord[0];
        public LeaderboardRecord myRecord;
        /// <summary>The place of the first record of the page.</summary>
        public int firstIndex;
        public bool hasMoreRecords;
        public bool isFriendsOnly;
        /// <summary>The player has no social profile, so there is no friends leaderboard to show.</summary>
        public bool notConnectedToLeaderboard;
    }
}
