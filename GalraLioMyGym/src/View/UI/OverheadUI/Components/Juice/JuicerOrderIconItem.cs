using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components.Juice
{
    /// <summary>
    /// One juice of a juicer's order bubble: the juice icon, "have/needed" text and a check mark
    /// when the player has enough.
    /// </summary>
    public class JuicerOrderIconItem : UIGenericMonoBehaviour
    {
        public bool isOn { set { gameObject.SetActive(value); } }
        public Sprite sprite { set { genericView.SetSprite("icon", value); } }
        public string amount { set { genericView.SetText("amount", value); } }
        public bool checkerOn { set { genericView.SetActive("checker", value); } }
    }
}
