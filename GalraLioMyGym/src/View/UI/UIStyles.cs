/*
 * Shared colors for button text and shop buttons. The fields are static and writable, so a change
 * affects every reader.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public static class UIStyles
    {
        public static Color txtBtnNormal = Color.white;
        public static Color txtBtnLocked = Color.black;
        
        public static Color btnShopNormal = new Color(0.654902f, 0.89411765f, 0, 1);
        public static Color btnShopOwned = new Color(1, 0.7058824f, 0, 1);
    }
}
