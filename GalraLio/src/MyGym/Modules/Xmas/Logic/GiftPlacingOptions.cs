/*
 * Carries a gift's view id, position and rotation for placing. It is built empty or copied from a
 * saved GiftBox; the copy leaves IsDailyGift false.
 */
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
    public class GiftPlacingOptions
    {
        public bool IsDailyGift;
        public int ViewId;
        public Vector3 Position;
        public Vector3 Rotation;

        public GiftPlacingOptions(GiftBox giftBox)
        {
            ViewId = giftBox.ViewId;
            Position = giftBox.Position;
            Rotation = giftBox.Rotation;
        }
        
        public GiftPlacingOptions()
        {
        }
    }
}
