/*
 * Sends the Xmas gift check and the gift giving to the server. The exception is friends flagged
 * IsLina: for them it answers locally with success and makes no network call. Both paths return
 * the same response types, so callers handle them alike.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Network.Requests;

namespace GalraLio.MyGym.Modules.Xmas.Network
{
    public class XmasServerApi : IXmasServerApi
    {
        [Inject] public XNetworkCore NetworkCore { get; set; }

        public async Task<ApiResponse<GenericResponseStatus, CanGiveGiftResponse>> CanGiveGiftToFriend(
            Player friend)
        {
            // The local reply sets both statuses to OK and reports CanGive, so an IsLina friend
            // can always receive a gift.
            if (friend.IsLina)
                return new ApiResponse<GenericResponseStatus, CanGiveGiftResponse>
                {
                    GenericStatus = GenericNetworkStatus.OK,
                    Status = GenericResponseStatus.Ok,
                    Result = new CanGiveGiftResponse {CanGiveGift = CanGiveGiftStatus.CanGive}
                };

            // ProfileId is the friend id that goes into the request path.
            var request = new CanGiveGiftRequest(friend.ProfileId);
            return await NetworkCore.SendAsync(request);
        }

        public async Task<ApiResponse<GenericResponseStatus>> GiveGiftToFriend(Player friend)
        {
            // No Result is set because the gift request returns a status only.
            if (friend.IsLina)
                return new ApiResponse<GenericResponseStatus>
                {
                    Status = GenericResponseStatus.Ok,
                    GenericStatus = GenericNetworkStatus.OK
                };
            var request = new GiveGiftRequest(friend.ProfileId);
            return await NetworkCore.SendAsync(request);
        }
    }
}
