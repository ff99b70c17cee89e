/*
 * GETs the current client's status on one social network for the given network id. It passes a
 * detailed flag as a field, and the response holds a link state, an id and a raw save.
 */
using GalraLio.MyGym.Core.Network.Requests;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Social;
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class GetSocialStatusRequest : ApiRequest<GenericResponseStatus, GetSocialStatusResponseData>
    {
        private readonly SocialNetworkType network;
        private readonly string networkId;
        private readonly bool detailedResponse;

        public override string Uri => $"/api/social/{CurrentClientId}/{network}/{networkId}";
        public override HTTPMethods Method => HTTPMethods.Get;

        public GetSocialStatusRequest(SocialNetworkType network, string networkId, bool detailedResponse)
        {
            this.network = network;
            this.networkId = networkId;
            this.detailedResponse = detailedResponse;
        }

        /// <summary>
        /// bool.ToString gives "True" or "False" with a capital first letter, and Execute adds the
        /// pair through Request.AddField.
        /// </summary>
        protected override IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string>
            {
                { "detailed", detailedResponse.ToString() }
            };
        }
    }
    
    public class GetSocialStatusResponseData
    {
        public bool IsLinked { get; set; }
        public string Id { get; set; }
        public string RawSave { get; set; }
    }
}
