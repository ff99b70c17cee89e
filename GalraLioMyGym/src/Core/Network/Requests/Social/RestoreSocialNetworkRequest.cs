/*
 * Sends a bodyless POST to restore the current client from a social network id. Only a 200 reply
 * maps to Ok.
 */
using BestHTTP;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class RestoreSocialNetworkRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly SocialNetworkType network;
        private readonly string networkId;

        public override string Uri => $"/api/social/restore/{CurrentClientId}/{network}/{networkId}";
        public override HTTPMethods Method => HTTPMethods.Post;

        public RestoreSocialNetworkRequest(SocialNetworkType network, string networkId)
        {
            this.network = network;
            this.networkId = networkId;
        }
    }
}
