/*
 * GETs the current client's friends list and is allowed in read-only mode. A 404 is mapped to
 * NotExists on top of the base mapping, so a missing list can be told apart from a failed call.
 * The response pairs friend entries with network entries.
 */
using System;
using System.Net;
using GalraLio.MyGym.Core.Network.Requests;
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class GetFriendsRequest : ApiRequest<GetFriendsStatus, FriendsApiGetResponseData>
    {
        public override bool IsAllowedInReadOnly => true;

        public override string Uri => $"/api/friends/{CurrentClientId}";

        public override HTTPMethods Method => HTTPMethods.Get;

        protected override void AddStatusHandlings(System.Collections.Generic.IDictionary<HttpStatusCode, GetFriendsStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            statusHandlings[HttpStatusCode.NotFound] = GetFriendsStatus.NotExists;
        }
    }

    public class FriendsApiGetResponseData
    {
        public FriendInfo[] friends;
        public NetworkInfo[] networks;

        public FriendsApiGetResponseData(FriendInfo[] friends, NetworkInfo[] networks)
        {
            this.friends = friends;
            this.networks = networks;
        }

        /// <summary>
        /// Both arrays start empty rather than null, so callers can loop over a default instance.
        /// </summary>
        public FriendsApiGetResponseData()
        {
            this.friends = new FriendInfo[0];
            this.networks = new NetworkInfo[0];
        }
    }
}
