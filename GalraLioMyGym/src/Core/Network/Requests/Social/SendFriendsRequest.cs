/*
 * Uploads the player's social identity and friend ids for one network as a JSON POST. Beyond the
 * base 200 mapping, a 201 Created reply maps to Conflict, and 403 and 404 both map to
 * AnotherIDUsed. On a conflict, the response can carry the conflicting profile under
 * conflicted_profile. The network name in the path comes from the enum's ToString.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Social;
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class SendFriendsRequest : ApiRequest<SendFriendsStatus, PostFriendsResponseData>
    {
        private readonly string socialNetworkName;
        private readonly string socialNetworkId;
        private readonly string name;
        private readonly string email;
        private readonly string[] friendsIDs;

        public override string Uri => $"/api/friends/{CurrentClientId}/{socialNetworkName}";
        protected override HttpStatusCode[] AcceptableCodes => new[] { HttpStatusCode.Created };

        public override HTTPMethods Method => HTTPMethods.Post;

        /// <summary>
        /// All values are copied from info at construction, so later changes to info are not sent.
        /// info.Friends must not be null, because ToArray is called on it.
        /// </summary>
        public SendFriendsRequest(UserSocialInfo info)
        {
            socialNetworkName = info.SocialNetwork.ToString();
            socialNetworkId = info.Id;
            name = info.Name;
            email = info.Email;
            friendsIDs = info.Friends.ToArray();
        }

        protected override object GetRequestData()
        {
            // A null email is sent as an empty string.
            return new FriendsApiPostRequestData(socialNetworkId, name, email ?? string.Empty, friendsIDs ?? new string[0]);
        }

        protected override void AddStatusHandlings(System.Collections.Generic.IDictionary<HttpStatusCode, SendFriendsStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            // For example, a 201 reply gives generic status OK with Status Conflict, while a 404
            // gives AnotherIDUsed rather than a not-found status.
            statusHandlings[HttpStatusCode.Created] = SendFriendsStatus.Conflict;
            statusHandlings[HttpStatusCode.Forbidden] = SendFriendsStatus.AnotherIDUsed;
            statusHandlings[HttpStatusCode.NotFound] = SendFriendsStatus.AnotherIDUsed;
        }
    }

    public class FriendsApiPostRequestData
    {
        public string id;
        public string name;
        public string email;
        public string[] friends;

        public FriendsApiPostRequestData(string id, string name, string email, string[] friends)
        {
            this.id = id;
            this.name = name;
            this.friends = friends;
            this.email = email;
        }
    }
    
    /// <summary>
    /// Filled from the JSON key conflicted_profile.
    /// </summary>
    public class PostFriendsResponseData
    {
        [JsonProperty("conflicted_profile")]
        public string ConflictedSave { get; set; }
    }
}
