/*
 * Sends a bodyless POST making the current client unfollow followeeId. The path has the same
 * layout as FollowRequest, and only 200 maps to Ok.
 */
using GalraLio.MyGym.Core.Network.Requests;
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class UnfollowRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly string followeeId;

        public override string Uri => $"api/followers/unfollow/{CurrentClientId}/{followeeId}";
        public override HTTPMethods Method => HTTPMethods.Post;

        public UnfollowRequest(string followeeId)
        {
            this.followeeId = followeeId;
        }
    }
}
