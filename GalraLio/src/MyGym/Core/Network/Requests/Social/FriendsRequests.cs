/*
 * Groups the friend-related requests. GETs fetch the friend list, the likes for a profile and
 * possible friends. A POST uploads a social network account and friend ids. Each class sets its
 * path from CurrentClientId and maps extra HTTP codes onto its own status enum after the base
 * mappings.
 */
using System.Collections.Generic;
using System.Net;
using BestHTTP;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class GetFriendsRequest : ApiRequest<GetFriendsStatus, FriendsApiGetResponseData>
    {

        public GetFriendsRequest()
        {
        }

        public override string Uri { get { return string.Format("/api/friends/{0}", CurrentClientId); } }

        public override HTTPMethods Method { get { return HTTPMethods.Get; } }

        protected override void AddStatusHandlings(IDictionary<HttpStatusCode, GetFriendsStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);

            // A 404 is reported as NotExists instead of the base status.
            statusHandlings[HttpStatusCode.NotFound] = GetFriendsStatus.NotExists;
        }
    }

    /// <summary>
    /// Friend-list reply; the parameterless constructor starts both arrays empty rather than null.
    /// </summary>
    public class FriendsApiGetResponseData
    {
        public FriendInfo[] friends;
        public NetworkInfo[] networks;

        public FriendsApiGetResponseData(FriendInfo[] friends, NetworkInfo[] networks)
        {
            this.friends = friends;
            this.networks = networks;
        }
        public FriendsApiGetResponseData()
        {
            this.friends = new FriendInfo[0];
            this.networks = new NetworkInfo[0];
        }
    }

    public class GetLikesRequest : ApiRequest<GenericResponseStatus, LikesResponseData>
    {
        private readonly string profileId;

        public GetLikesRequest(string profileId)
        {
            this.profileId = profileId;
        }

        /// <summary>
        /// The path carries both the caller's id and the profile whose likes are read.
        /// </summary>
        public override string Uri { get { return string.Format("api/likes/{0}/{1}", CurrentClientId, profileId); } }

        public override HTTPMethods Method { get { return HTTPMethods.Get; } }
    }

    public class GetPossibleFriendsRequest : ApiRequest<GenericResponseStatus, PossibleFriendsResponseData>
    {
        public GetPossibleFriendsRequest()
        {
        }
        public override string Uri { get { return string.Format("/api/followers/find/{0}", CurrentClientId); } }

        public override HTTPMethods Method { get { return HTTPMethods.Get; } }
    }


    /// <summary>
    /// Registers a social network account and its friend ids. The network name goes into the path
    /// and the account details go into the body.
    /// </summary>
    public class PostFriendsRequest : ApiRequest<SendFriendsStatus>
    {
        readonly string socialNetworkName;
        readonly string socialNetworkId;
        readonly string name;
        readonly string email;
        readonly string[] friendsIDs;

        public PostFriendsRequest(string socialNetworkName, string socialNetworkId, string name, string email,
            string[] friendsIDs)
        {
            this.socialNetworkName = socialNetworkName;
            this.socialNetworkId = socialNetworkId;
            this.name = name;
            this.email = email;
            this.friendsIDs = friendsIDs;
        }

        public override string Uri
        {
            get { return string.Format("/api/friends/{0}/{1}", CurrentClientId, socialNetworkName); }
        }

        public override HTTPMethods Method { get { return HTTPMethods.Post; } }

        protected override object GetRequestData()
        {
            // A null email becomes an empty string and a null friend list becomes an empty array.
            // Name and id are passed through as given.
            return new FriendsApiPostRequestData(socialNetworkId, name, email ?? string.Empty, friendsIDs ?? new string[0]);
        }

        protected override void AddStatusHandlings(IDictionary<HttpStatusCode, SendFriendsStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);

            // Here a 201 is reported as Conflict, while both 403 and 404 are reported as
            // AnotherIDUsed.
            statusHandlings[HttpStatusCode.Created] = SendFriendsStatus.Conflict;
            statusHandlings[HttpStatusCode.Forbidden] = SendFriendsStatus.AnotherIDUsed;
            statusHandlings[HttpStatusCode.NotFound] = SendFriendsStatus.AnotherIDUsed;
        }
    }

    /// <summary>
    /// Upload body. The parameterless constructor fills every field with an empty value.
    /// </summary>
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

        public FriendsApiPostRequestData()
        {
            this.id = string.Empty;
            this.name = string.Empty;
            this.email = string.Empty;
            this.friends = new string[0];
        }
    }
}
