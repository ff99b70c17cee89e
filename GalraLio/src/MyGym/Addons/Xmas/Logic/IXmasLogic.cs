/*
 * Declares Xmas gift state: counts of gifts left to unpack, reward and arrival hooks, and lists of
 * collected and available gifts.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Addons.Xmas.Logic
{
    public interface IXmasLogic
    {
        bool PlayerHasSomeGiftsToUnpack { get; }
        int GiftsToUnpackRemaining { get; }

        void GiveGiftReward();
        void OnGiftPlaced(GiftPlacingOptions options);
        void OnFriendsGiftArrived(Gift gift);

        List<GiftPlacingOptions> GetAllCollectedGifts();
        List<Gift> GetAvailableGifts();
    }
}
