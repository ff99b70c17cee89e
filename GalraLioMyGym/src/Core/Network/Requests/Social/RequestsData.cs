/*
 * POSTs a list of friend ids for one social network to the current client's friends endpoint. The
 * list and the network name travel as a JSON body.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class PostFriendsRequest : ApiRequest<GenericResponseStatus>
    {
        private List<string> friends;
        private SocialNetworkType network;

        public override string Uri => $"/api/friends/{CurrentClientId}";
        public override BestHTTP.HTTPMethods Method => BestHTTP.HTTPMethods.Post;

        /// <summary>
        /// The list is passed by reference, not copied, so a null list goes into the body as null.
        /// </summary>
        protected override object GetRequestData()
        {
            return new PostFriendsRequestData
            {
                FriendIds = friends,
                Network = network.ToString()
            };
        }

        public PostFriendsRequest(List<string> friends, SocialNetworkType network)
        {
            this.friends = friends;
            this.network = network;
        }
    }

    public class PostFriendsRequestData
    {
        public List<string> FriendIds { get; set; }
        public string Network { get; set; }
    }
}
