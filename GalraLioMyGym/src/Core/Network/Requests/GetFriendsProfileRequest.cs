/*
 * Fetches a friend's profile with a GET to /api/profile/friend/{friendId}, allowed in read-only
 * mode. It declares a raw byte result and an octet-stream content type instead of the JSON
 * default.
 */
using BestHTTP;
using GalraLio.MyGym.Core.Network.Shared;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class GetFriendsProfileRequest : ApiRequest<DownloadFriendSaveStatus, byte[]>
    {
        public override bool IsAllowedInReadOnly => true;

        private readonly string friendId;

        public override string Uri => $"/api/profile/friend/{friendId}";

        public override HTTPMethods Method => HTTPMethods.Get;
        public override ContentType ContentType => ContentType.OctetStream;

        public GetFriendsProfileRequest(string friendId)
        {
            this.friendId = friendId;
        }
    }
}
