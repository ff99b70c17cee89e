/*
 * Page of leaderboard results: the visible records, the caller's own record in myRecord, and
 * hasMoreRecords to signal that further pages exist.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network.Requests
{
    // A lot of optional fields
    [JsonObject(MemberSerialization.OptOut)]
    public class LeaderboardResponseData
    {
        [JsonProperty("records", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public LeaderboardRecord[] records;

        [JsonProperty("myRecord", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public LeaderboardRecord myRecord;

        /// <summary>
        /// When the key is absent, this stays false, so paging stops.
        /// </summary>
        [JsonProperty("hasMoreRecords", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool hasMoreRecords;
    }
}
