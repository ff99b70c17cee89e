/*
 * Binds the global rewarded-video JSON to read-only properties: a start level, one end-of-period
 * level, and for each of two periods a view count, a separate count for payers and a reset time.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class RewardedVideoGlobalsConfig
    {
        [JsonProperty("startLevel")]
        public int StartLevel { get; private set; }
        
        [JsonProperty("endOfPeriodOneLevel")]
        public int EndOfPeriodOneLevel { get; private set; }

        [JsonProperty("viewsForPeriodOne")]
        public int ViewsForPeriodOne { get; private set; }

        /// <summary>
        /// The JSON key keeps its underscore and only the C# name drops it, so the property can be
        /// renamed freely but changing the string breaks binding.
        /// </summary>
        [JsonProperty("viewsForPeriodOne_payers")]
        public int ViewsForPeriodOnePayers { get; private set; }

        [JsonProperty("resetTimeForPeriodOne")]
        public int ResetTimeForPeriodOne { get; private set; }
        
        [JsonProperty("viewsForPeriodTwo")]
        public int ViewsForPeriodTwo { get; private set; }

        [JsonProperty("viewsForPeriodTwo_payers")]
        public int ViewsForPeriodTwoPayers { get; private set; }

        [JsonProperty("resetTimeForPeriodTwo")]
        public int ResetTimeForPeriodTwo { get; private set; }

    }
}
