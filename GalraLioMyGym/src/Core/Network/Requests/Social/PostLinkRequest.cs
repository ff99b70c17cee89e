/*
 * POSTs a link choice for a social network: either restore or save the current progress, with the
 * network enum sent by name in the path.
 */
using BestHTTP;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class PostLinkRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly string action;
        private readonly string network;

        public override string Uri => $"api/link/{CurrentClientId}/{action}/{network}";
        public override HTTPMethods Method => HTTPMethods.Post;

        public PostLinkRequest(LinkSocialNetworkAction action, SocialNetworkType socialNetwork)
        {
            // Any action other than Restore, including values added later, becomes "save_current".
            this.action = action == LinkSocialNetworkAction.Restore ? "restore" : "save_current";
            this.network = socialNetwork.ToString();
        }
    }
}
