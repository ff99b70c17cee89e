/*
 * Applies a building state to a SingleActionIcon. The state's integer value indexes
 * backgroundImages and iconsImages, and a missing array, an out-of-range index or a null entry
 * leaves that sprite unchanged. The level sprite and the label are always cleared.
 */
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI.Data
{
    public struct OverheadUIDataBuildings
    {
        public State state;
        public void ApplyData(SingleActionIcon icon)
        {
            if (icon.backgroundImages != null && icon.backgroundImages.array != null
                && (int)state < icon.backgroundImages.array.Length && icon.backgroundImages.array[(int)state] != null)
            {
                icon.backgroundSprite = icon.backgroundImages.array[(int)state];
            }

            if (icon.iconsImages != null && icon.iconsImages.array != null
                && (int)state < icon.iconsImages.array.Length && icon.iconsImages.array[(int)state] != null)
            {
                icon.iconSprite = icon.iconsImages.array[(int)state];
            }

            icon.levelSprite = null;
            icon.labelText = string.Empty;
        }

        /// <summary>
        /// Declaration order is the index into the sprite arrays, so inserting or reordering
        /// entries changes which sprite each state picks. The two aliases reuse values 3 and 8.
        /// </summary>
        public enum State
        {
            RoomClubAvailable,
            RoomClubIsUnlocking,
            RoomClubIsReady,
            SportLaneQuestBoard,
            SportShop,
            SportAgency,
            RoomStorage,
            TimeQuestAgent,
            SportLaneQuestBoardCooldown,

            // Names the lane quest presenter uses for its board icon: a plan in progress shows
            // the board sprite, a completed plan (waiting for new quests) the cooldown sprite.
            progress = SportLaneQuestBoard,
            planCompleted = SportLaneQuestBoardCooldown,
        }
    }
}
