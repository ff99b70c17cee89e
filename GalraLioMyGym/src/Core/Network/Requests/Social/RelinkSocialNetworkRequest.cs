/*
 * Sends a bodyless POST to relink the current client to a social network id. Only a 200 reply maps
 * to Ok.
 */
using BestHTTP;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class RelinkSocialNetworkRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly SocialNetworkType network;
        private readonly string networkId;

        public override string Uri => $"/api/social/relink/{CurrentClientId}/{network}/{networkId}";
        public override HTTPMethods Method => HTTPMethods.Post;

        public RelinkSocialNetworkRequest(SocialNetworkType network, string networkId)
        {
            this.network = network;
            this.networkId = networkId;
        }
    }
}
