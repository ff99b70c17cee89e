/*
 * Shared button colors as static fields that any view can read or reassign.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public static class UIStyles
    {
        public static Color txtBtnNormal = Color.white;
        public static Color txtBtnLocked = Color.black;

        /// <summary>
        /// Channel values on a 0–255 scale are divided by 255 to get Unity's 0–1 range.
        /// </summary>
        public static Color btnShopNormal = new Color(167.0f / 255.0f, 228.0f / 255.0f, 0, 1);
        public static Color btnShopOwned = new Color(1, 180.0f / 255.0f, 0, 1);
    }
}
