/*
 * GETs suggested people to follow for the current client, allowed in read-only mode. A 404 counts
 * as Ok just like 200, so having no suggestions is not treated as an error.
 */
using System;
using BestHTTP;
using Newtonsoft.Json;
using System.Net;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class GetPossibleFriendsRequest : ApiRequest<GenericResponseStatus, PossibleFriendsResponseData>
    {
        public override bool IsAllowedInReadOnly => true;

        public override string Uri => $"/api/followers/find/{CurrentClientId}";

        public override HTTPMethods Method => HTTPMethods.Get;


        protected override void AddStatusHandlings(System.Collections.Generic.IDictionary<HttpStatusCode, GenericResponseStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            statusHandlings[HttpStatusCode.NotFound] = GenericResponseStatus.Ok;
        }
    }

    /// <summary>
    /// OptOut serializes every public member unless it is marked ignored. The JSON names
    /// suggestions, expires_in and seconds_till_expire map onto these fields. A missing value
    /// leaves null, DateTime.MinValue or 0.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class PossibleFriendsResponseData
    {
        [JsonProperty("suggestions", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public FriendInfo[] records = default(FriendInfo[]);

        [JsonProperty("expires_in", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public DateTime myRecord = default(DateTime);

        [JsonProperty("seconds_till_expire", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public float secondsTillExpire = default(float);
    }
}
