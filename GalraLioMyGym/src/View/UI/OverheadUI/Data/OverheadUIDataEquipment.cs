/*
 * Applies an equipment state to a SingleActionIcon by indexing its sprite arrays with the state
 * value, like the building data does. A null background entry is still applied, which hides the
 * background; a null icon entry is skipped. The level sprite and label are always cleared.
 */
using GalraLio.MyGym.View.UI.OverheadUI.Components;

namespace GalraLio.MyGym.View.UI.OverheadUI.Data
{
    public struct OverheadUIDataEquipment
    {
        public State state;
        public void ApplyData(SingleActionIcon icon)
        {
            // No null check on the entry: a null background sprite disables the background image.
            if (icon.backgroundImages != null && icon.backgroundImages.array != null && (int)state < icon.backgroundImages.array.Length)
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
        /// Declaration order is the sprite array index, with Gold at 0.
        /// </summary>
        public enum State
        {
            Gold,
            /// <summary> Dirty equipment. </summary>
            Dirty,
            /// <summary> Broken equipment. </summary>
            Broken,
            Complete,
            Mastering,
            GoldHappy,
            GoldCashRegister,
            VideoAd,
            Busy,
            HelpRequested,
            HelpReceived
        }
    }
}
