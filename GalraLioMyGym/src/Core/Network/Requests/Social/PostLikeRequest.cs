/*
 * POSTs a like from the current client on profileId with no body, and reads back like data in the
 * same shape as GetLikesRequest.
 */
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class PostLikeRequest : ApiRequest<GenericResponseStatus, LikesResponseData>
    {
        private readonly string profileId;

        public override string Uri => $"api/like/{CurrentClientId}/{profileId}";
        public override HTTPMethods Method => HTTPMethods.Post;

        public PostLikeRequest(string profileId)
        {
            this.profileId = profileId;
        }
    }
}
