/*
 * GETs the like count for profileId, and whether the current client has liked it, with read-only
 * mode allowed.
 */
using Newtonsoft.Json;
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class GetLikesRequest : ApiRequest<GenericResponseStatus, LikesResponseData>
    {
        private readonly string profileId;
        public override bool IsAllowedInReadOnly => true;

        public override string Uri => $"api/likes/{CurrentClientId}/{profileId}";
        public override HTTPMethods Method => HTTPMethods.Get;

        public GetLikesRequest(string profileId)
        {
            this.profileId = profileId;
        }
    }

    public class LikesResponseData
    {
        /// <summary>
        /// IgnoreAndPopulate leaves a missing JSON value at the default, 0 here, and omits defaults
        /// when serializing.
        /// </summary>
        [JsonProperty("likes", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int Likes = default(int);

        [JsonProperty("liked", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool Liked = default(bool);
    }
}
