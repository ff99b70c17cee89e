/*
 * Maps the interstitial ad settings JSON onto read-only properties: a start level, then three
 * cooldown values separated by two end-of-period level boundaries.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class InterstitialAdsSettings
    {
        /// <summary>
        /// Json.NET still fills these private setters during deserialization because each property
        /// carries JsonProperty, while other code can only read them.
        /// </summary>
        [JsonProperty("startLevel")]
        public int StartLevel { get; private set; }
        
        [JsonProperty("cooldownForPeriodOne")]
        public int CooldownForPeriodOne { get; private set; }

        [JsonProperty("endOfPeriodOneLevel")]
        public int EndOfPeriodOneLevel { get; private set; }

        [JsonProperty("cooldownForPeriodTwo")]
        public int CooldownForPeriodTwo { get; private set; }

        [JsonProperty("endOfPeriodTwoLevel")]
        public int EndOfPeriodTwoLevel { get; private set; }

        [JsonProperty("cooldownForPeriodThree")]
        public int CooldownForPeriodThree { get; private set; }
    }
}
