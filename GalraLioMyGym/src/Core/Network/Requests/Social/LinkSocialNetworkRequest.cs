/*
 * POSTs a link between the current client and a social network account. The network enum appears
 * in the path by its name, and the display name goes in the body.
 */
using BestHTTP;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class LinkSocialNetworkRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly SocialNetworkType network;
        private readonly string networkId;
        private readonly string name;

        public override string Uri => $"/api/social/link/{CurrentClientId}/{network}/{networkId}";
        public override HTTPMethods Method => HTTPMethods.Post;

        public LinkSocialNetworkRequest(SocialNetworkType network, string networkId, string name)
        {
            this.network = network;
            this.networkId = networkId;
            this.name = name;
        }

        /// <summary>
        /// This object is serialized to JSON by EncodeContentData. If no JsonSerializer is set, the
        /// request goes without a body.
        /// </summary>
        protected override object GetRequestData()
        {
            return new LinkAccountRequest() { Name = name };
        }
    }

    public class LinkAccountRequest
    {
        public string Name { get; set; }
    }
}
