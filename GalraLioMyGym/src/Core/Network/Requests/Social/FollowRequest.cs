/*
 * Sends a bodyless POST making the current client follow followeeId. The follower's id comes first
 * in the path and the followee's second. Only 200 maps to Ok.
 */
using GalraLio.MyGym.Core.Network.Requests;
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class FollowRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly string followeeId;
        
        public override string Uri => $"api/followers/follow/{CurrentClientId}/{followeeId}";
        public override HTTPMethods Method => HTTPMethods.Post;

        public FollowRequest(string followeeId)
        {
            this.followeeId = followeeId;            
        }
    }
}
