/*
 * Links the current client to a social network by POSTing to a path made of the client id, an
 * action word and the network name.
 */
using GalraLio.MyGym.Core.Network.Responses;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class PostLinkRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly string action;
        private readonly string network;

        public PostLinkRequest(LinkSocialNetworkAction action, string network)
        {
            // Restore becomes "restore" and every other enum value becomes "save_current".
            this.action = action == LinkSocialNetworkAction.Restore ? "restore" : "save_current";
            
            this.network = network;
        }

        public override string Uri { get { return string.Format("api/link/{0}/{1}/{2}", CurrentClientId, action, network); } }

        public override BestHTTP.HTTPMethods Method { get { return BestHTTP.HTTPMethods.Post; } }
    }
}
