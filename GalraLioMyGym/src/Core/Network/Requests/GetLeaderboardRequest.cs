/*
 * Requests a page of a leaderboard for the current client, fitpoints by default, sending the start
 * index and whether to limit it to friends. The reply lists records, the player's own record and
 * whether more pages follow. HTTP 416 is reported as NoSocialProfile.
 */
using System.Collections.Generic;
using System.Net;
using BestHTTP;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class GetLeaderboardRequest : ApiRequest<GetLeaderboardStatus, LeaderboardResponseData>
    {
        private readonly int index;
        private readonly bool friendsOnly;
        private readonly string leaderboardType;

        public override string Uri => $"api/leaderboard/{leaderboardType}/{CurrentClientId}";

        public override bool IsAllowedInReadOnly => true;

        public override HTTPMethods Method => HTTPMethods.Get;

        public GetLeaderboardRequest(int index, bool friendsOnly, string leaderboardType = "fitpoints")
        {
            this.index = index;
            this.friendsOnly = friendsOnly;
            this.leaderboardType = leaderboardType;
        }

        /// <summary>
        /// Sent as the request payload even though the method is GET.
        /// </summary>
        protected override object GetRequestData()
        {
            return new LeaderboardRequestData
            {
                friendsOnly = friendsOnly,
                startIndex = index
            };
        }

        protected override void AddStatusHandlings(IDictionary<HttpStatusCode, GetLeaderboardStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            statusHandlings[HttpStatusCode.RequestedRangeNotSatisfiable] = GetLeaderboardStatus.NoSocialProfile;
        }
    }


    [JsonObject]
    public class LeaderboardResponseData
    {
        /// <summary>
        /// Missing keys are filled with default values, such as a null array or false.
        /// </summary>
        [JsonProperty("records", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public LeaderboardRecord[] records;

        [JsonProperty("myRecord", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public LeaderboardRecord myRecord;

        [JsonProperty("hasMoreRecords", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool hasMoreRecords;
    }

    public class LeaderboardRequestData
    {
        [JsonProperty]
        public bool friendsOnly;

        [JsonProperty]
        public int startIndex;
    }
}
