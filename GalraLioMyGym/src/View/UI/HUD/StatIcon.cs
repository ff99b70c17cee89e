using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD.Elements;
using UnityEngine;


namespace GalraLio.MyGym.View.UI.HUD
{
    /// <summary>
    /// Shows an icon with a certain stat (e.g. icon with number 30, meaning player's level is 30, etc.)
    /// </summary>
    [AddComponentMenu("Kingdom/View/UI/HUD/Stat Icon")]
    [DisallowMultipleComponent]
    public class StatIcon : UIGenericMonoBehaviour
    {
        /// <summary>
        /// Setters forward to named elements of the generic view; "StatIcon" and "StatAmount" must
        /// match the element names in the prefab.
        /// </summary>
        public Sprite spriteStatIcon { set { genericView.SetSprite("StatIcon", value); }}
        public bool activeStatIcon { set { genericView.SetActive("StatIcon", value); }}

        /// <summary>
        /// Write only; the amount is shown as given text, so formatting is up to the caller.
        /// </summary>
        public string txtStatAmount { set { genericView.SetText("StatAmount", value); }}
        public bool activeStatAmount { set { genericView.SetActive("StatAmount", value); }}
    }
}
