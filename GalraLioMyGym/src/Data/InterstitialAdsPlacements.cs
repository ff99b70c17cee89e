/*
 * Holds the interstitial ad placement settings bound by Newtonsoft.Json: one PlacementConfig for
 * each of three named triggers, each read from a JSON key of the same name.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class InterstitialAdsPlacements
    {
        [JsonProperty("FriendVisit")]
        public PlacementConfig FriendVisit { get; set; }

        [JsonProperty("DailyQuestClaim")]
        public PlacementConfig DailyQuestClaim { get; set; }

        [JsonProperty("AchievementClaim")]
        public PlacementConfig AchievementClaim { get; set; }
    }

    [JsonObject]
    public class PlacementConfig
    {
        [JsonProperty("placementStr")]
        public string PlacementStr { get; set; }

        /// <summary>
        /// If the JSON leaves this key out, it keeps the int default of 0.
        /// </summary>
        [JsonProperty("minLevel")]
        public int MinLevel { get; set; }
    }
}
