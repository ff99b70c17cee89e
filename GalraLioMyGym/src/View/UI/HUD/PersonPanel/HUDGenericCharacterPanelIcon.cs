using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.PersonPanel
{
    /// <summary>
    /// One task slot of a character panel: the exercise (or state) sprite, its tier stars, a
    /// progress text and a done mark. An empty slot hides everything but the "empty" child.
    /// Children are found by alias through the slot's UIGenericView.
    /// </summary>
    [DisallowMultipleComponent]
    public class HUDGenericCharacterPanelIcon : UIGenericMonoBehaviour
    {
        /// <summary>Number of tier children ("tier1", "tier2", ...) a slot can show.</summary>
        public const int MaxTier = 3;

        public bool empty
        {
            set
            {
                genericView.SetActive("empty", value);
                genericView.SetActive("content", !value);
            }
        }

        /// <summary>Activates "tier1" up to "tier{value}"; 0 hides all of them.</summary>
        public int tier
        {
            set
            {
                for (int i = 1; i <= MaxTier; i++)
                    genericView.SetActive("tier" + i, i <= value);
            }
        }

        public Sprite exerciseSprite { set { genericView.SetSprite("icon", value); } }

        public string txtCount { set { genericView.SetText("txtCount", value); } }

        public bool done
        {
            set
            {
                genericView.SetActive("done", value);
                genericView.SetActive("txtCount", !value);
            }
        }
    }
}
