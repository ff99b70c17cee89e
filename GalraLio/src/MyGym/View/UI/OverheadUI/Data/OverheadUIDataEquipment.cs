/*
 * Holds an overhead icon state and copies the matching sprites onto a SingleActionIcon. The enum's
 * ordinal is the index into the icon's background and icon sprite arrays.
 */
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Intefaces;


namespace GalraLio.MyGym.View.UI.OverheadUI.Data
{
    public struct OverheadUIDataEquipment
    {
        /// <summary>
        /// Declaration order is the sprite array index: HelpRequested is 9 and HelpReceived is 10,
        /// so reordering shifts which sprites are picked.
        /// </summary>
        public enum State
        {
            Gold,
            Dirty,
            Broken,
            Complete,
            Mastering,
            GoldHappy,
            GoldCashRegister,
            VideoAd,
            Busy,
            HelpRequested,
            HelpReceived,
        }
        public State state;

        public void ApplyData(SingleActionIcon icon)
        {
            // A missing array or an out-of-range index leaves the previous background sprite in
            // place.
            if (icon.backgroundImages != null && icon.backgroundImages.array != null && (int)state < icon.backgroundImages.array.Length)
            {
                icon.backgroundSprite = icon.backgroundImages.array[(int)state];
            }
            // A null entry also keeps the existing icon sprite rather than clearing it.
            if (icon.iconsImages != null && icon.iconsImages.array != null && (int)state < icon.iconsImages.array.Length &&
                icon.iconsImages.array[(int)state] != null)
            {
                icon.iconSprite = icon.iconsImages.array[(int)state];
            }
            // The level sprite and label are cleared whatever the state.
            icon.levelSprite = null;
            icon.labelText = string.Empty;
        }
    }
}
