/*
 * Likes a profile by POSTing to a path made of the current client id and that profile id. The
 * reply is read as LikesResponseData.
 */
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class PostLikeRequest : ApiRequest<GenericResponseStatus, LikesResponseData>
    {
        private readonly string profileId;

        public PostLikeRequest(string profileId)
        {
            this.profileId = profileId;
        }

        public override string Uri { get { return string.Format("api/like/{0}/{1}", CurrentClientId, profileId); } }

        public override HTTPMethods Method { get { return HTTPMethods.Post; } }
    }
}
