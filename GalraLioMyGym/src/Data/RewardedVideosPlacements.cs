/*
 * Describes rewarded-video placements as nested JSON. The root and the two entry types declared
 * here all derive from PlacementConfig, so each one also reads placementStr and minLevel alongside
 * its own keys.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class RewardedVideosPlacements : PlacementConfig
    {
        [JsonProperty("tvBox")]
        public TvBox TvBox { get; set; }

        [JsonProperty("dailyQuestWindow")]
        public DailyQuestWindow DailyQuestWindow { get; set; }

        [JsonProperty("wheelOfFortune")]
        public WheelOfFortune WheelOfFortune { get; set; }

        [JsonProperty("doubleCoins")]
        public DoubleCoins DoubleCoins { get; set; }

        [JsonProperty("levelUpReward")]
        public LevelUpReward LevelUpReward { get; set; }

        /// <summary>
        /// Unlike the other entries, this setter is private: Json.NET still assigns it through the
        /// JsonProperty attribute, but other code cannot replace it.
        /// </summary>
        [JsonProperty("idleTrainerReward")]
        public IdleTrainerReward IdleTrainerReward { get; private set; }
    }

    [JsonObject]
    public class DailyQuestWindow : PlacementConfig
    {
        [JsonProperty("reset")]
        public int Reset { get; set; }
    }

    [JsonObject]
    public class DoubleCoins : PlacementConfig
    {
        [JsonProperty("minCoinsToStart")] 
        public int MinCoinsToStart { get; set; }
        
    }
}
