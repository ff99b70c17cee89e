/*
 * A GET request asking the server whether the current client may give a gift to the given friend.
 * The answer comes back as CanGiveGiftResponse.
 */
using BestHTTP;
using GalraLio.MyGym.Core.Network.Requests;

namespace GalraLio.MyGym.Modules.Xmas.Network
{
    public class CanGiveGiftRequest : ApiRequest<GenericResponseStatus, CanGiveGiftResponse>
    {
        private readonly string friendId;

        public CanGiveGiftRequest(string friendId)
        {
            this.friendId = friendId;
        }

        /// <summary>
        /// The current client id is the first path segment and the friend id is the second.
        /// </summary>
        public override string Uri => $"/api/xmas/cangivegift/{CurrentClientId}/{friendId}";

        public override HTTPMethods Method => HTTPMethods.Get;
    }
}
