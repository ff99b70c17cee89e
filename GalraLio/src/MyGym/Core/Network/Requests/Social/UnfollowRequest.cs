/*
 * Unfollows a player by POSTing to a path made of the current client id and the followee id, with
 * no body.
 */
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class UnfollowRequest : ApiRequest<GenericResponseStatus>
    {
        readonly string followeeId;

        public UnfollowRequest(string followeeId)
        {
            this.followeeId = followeeId;
        }

		public override string Uri { get { return string.Format("api/followers/unfollow/{0}/{1}", CurrentClientId, followeeId); } }
        public override HTTPMethods Method { get { return HTTPMethods.Post; } }
    }
}
