/*
 * Declares Christmas gift logic: preparation, counting and rewarding gifts to unpack, recording
 * placed gifts and gifts from friends, and listing collected and available gifts.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
    public interface IXmasLogic
    {
        void Prepare();

        bool PlayerHasSomeGiftsToUnpack { get; }

        int GiftsToUnpackRemaining { get; }
        
        void GiveGiftReward();

        void OnGiftPlaced(GiftPlacingOptions options);

        void OnFriendsGiftArrived(Gift gift);

        List<GiftPlacingOptions> GetAllCollectedGifts();

        List<Gift> GetAvailableGifts();
    }
}
