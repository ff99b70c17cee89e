/*
 * Declares two async friend calls, each returning an ApiResponse with GenericResponseStatus; the
 * check also carries a CanGiveGiftResponse.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Network.Requests;

namespace GalraLio.MyGym.Addons.Xmas.Network
{
	public interface IXmasServerApi
	{
		Task<ApiResponse<GenericResponseStatus, CanGiveGiftResponse>> CanGiveGiftToFriend(Player friendId);
		Task<ApiResponse<GenericResponseStatus>> GiveGiftToFriend(Player friend);
	}
}
