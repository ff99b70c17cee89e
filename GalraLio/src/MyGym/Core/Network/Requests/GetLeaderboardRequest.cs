/*
 * Fetches one page of the leaderboard for the current client with a GET. The start index and the
 * friends-only flag travel in LeaderboardRequestData. A 416 Requested Range Not Satisfiable reply
 * is reported as NoSocialProfile.
 */
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class GetLeaderboardRequest : ApiRequest<GetLeaderboardStatus, LeaderboardResponseData>
    {
        private readonly int index;
        private readonly bool friendsOnly;

        public GetLeaderboardRequest(int index, bool friendsOnly)
        {
            this.index = index;
            this.friendsOnly = friendsOnly;
        }

        public override string Uri { get { return string.Format("api/leaderboard/{0}", CurrentClientId); } }

        public override BestHTTP.HTTPMethods Method { get { return BestHTTP.HTTPMethods.Get; } }

        protected override object GetRequestData()
        {
            var data = new LeaderboardRequestData();
            data.friendsOnly = friendsOnly;
            data.startIndex = index;
            return data;
        }

        protected override void AddStatusHandlings(IDictionary<HttpStatusCode, GetLeaderboardStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            // Runs after the base mappings, so it overrides any status the base class maps to 416.
            statusHandlings[HttpStatusCode.RequestedRangeNotSatisfiable] = GetLeaderboardStatus.NoSocialProfile;
        }
    }

    /// <summary>
    /// Payload fields for the leaderboard query; startIndex is passed through unchanged.
    /// </summary>
    public class LeaderboardRequestData
    {
        [JsonProperty]
        public bool friendsOnly;
        [JsonProperty]
        public int startIndex;
    }
}
