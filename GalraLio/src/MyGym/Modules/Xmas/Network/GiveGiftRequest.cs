/*
 * A GET request that gives a gift from the current client to the given friend. Only the generic
 * status comes back, with no typed result.
 */
using BestHTTP;
using GalraLio.MyGym.Core.Network.Requests;

namespace GalraLio.MyGym.Modules.Xmas.Network
{
    public class GiveGiftRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly string friendId;

        public GiveGiftRequest(string friendId)
        {
            this.friendId = friendId;
        }

        /// <summary>
        /// The path uses the same client-then-friend order as the can-give check.
        /// </summary>
        public override string Uri => $"/api/xmas/givegift/{CurrentClientId}/{friendId}";

        public override HTTPMethods Method => HTTPMethods.Get;
    }
}
