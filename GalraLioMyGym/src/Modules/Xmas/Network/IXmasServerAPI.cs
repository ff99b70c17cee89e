/*
 * Asks the server whether a gift may go to a friend and sends it, both asynchronously.
 * CanGiveGiftStatus lists the allowed case, the already-given-today case and the limit-exceeded
 * case.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Network.Requests;

namespace GalraLio.MyGym.Modules.Xmas.Network
{
    public enum CanGiveGiftStatus
    {
        CanGive,
        AlreadyGivenToday,
        LimitExceeded
    }

    public interface IXmasServerApi
    {
        Task<ApiResponse<GenericResponseStatus>> GiveGiftToFriend(Player friend);
        Task<ApiResponse<GenericResponseStatus, CanGiveGiftResponse>> CanGiveGiftToFriend(Player friendId);
    }
}
