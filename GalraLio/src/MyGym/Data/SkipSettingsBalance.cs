/*
 * Skip balance settings filled from JSON by Newtonsoft.Json. MemberSerialization.Fields together
 * with JsonProperty lets it write the readonly fields, which nothing else in the class assigns.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject(MemberSerialization.Fields)]
    public class SkipSettingsBalance
    {
        [JsonProperty]
        public readonly float skipCostPerMinute;
        [JsonProperty]
        public readonly float freeSkipThreshold;
        [JsonProperty]
        public readonly float advertisementSkipThreshold;
        [JsonProperty]
        public readonly float skipRatio;
        [JsonProperty]
        public readonly string skipForAdvertisementPlacement;
        /// <summary>Cost multiplier of the careerist skip curve (in place of 5).</summary>
        [JsonProperty]
        public readonly float param1;
    }
}
