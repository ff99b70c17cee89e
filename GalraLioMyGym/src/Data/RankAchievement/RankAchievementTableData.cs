using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.RankAchievement
{
    /// <summary>
    /// One row of the rank achievements table: a task of a rank (what to do, on what, how many
    /// times) and its bucks reward. Kept in the save with the player's progress on it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class RankAchievementTableData
    {
        [JsonProperty] public int rank;
        [JsonProperty] public int id;
        [JsonProperty] public RankAchievementType type;
        /// <summary>What the task is about (an equipment id, a fruit...), empty for any.</summary>
        [JsonProperty] public string parameter;
        [JsonProperty] public int goal;
        [JsonProperty] public int reward;
    }

    /// <summary>The same rows as RankAchievementTableData, read for the platform achievement ids.</summary>
    public class RankAchievementTableDataSocial
    {
        public int rank;
        public int id;
        public string googlePlayID;
        public string gameCenterID;
    }

    /// <summary>One row of the rank rewards table (keyed by the rank): the rank's name (a text key) and the bucks given when it is completed.</summary>
    public class RankReward
    {
        public int id;
        public string name;
        public int reward;
    }
}
