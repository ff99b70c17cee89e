/*
 * Base for HUD panels of which at most one per parent is shown at a time. Start finds the parent
 * HUD, deactivates the panel and collects the SlidingPanels under the same parent, inactive ones
 * included. Show hides every other collected panel, then enables and activates this one, fires
 * onShow and asks the HUD to update. Hide disables the component first, then either leaves
 * deactivation to onHide's editor calls or deactivates the panel itself.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.Events;


namespace GalraLio.MyGym.View.UI.HUD
{
    [DisallowMultipleComponent]
    public abstract class SlidingPanel : UIGenericMonoBehaviour
    {
        /// <summary>
        /// Both conditions are needed: Hide clears enabled first, so a panel counts as hidden even
        /// while an onHide call keeps its object active.
        /// </summary>
        public bool IsShown =>
            gameObject.activeInHierarchy && enabled;

        public UnityEvent onShow;
        public UnityEvent onHide;
        
        private SlidingPanel[] siblings;

        private HUD hud;
        
        
        #region MONOBEHAVIOUR

        [UsedImplicitly]
        protected void Start()
        {
            hud = GetComponentInParent<HUD>();
            gameObject.SetActive(false);
            if (transform.parent != null)
            {
                // Searching from the parent also finds this panel and panels nested deeper, so
                // Show skips itself in the loop.
                siblings = transform.parent.gameObject.GetComponentsInChildren<SlidingPanel>(true);
            }
        }

        #endregion


        public virtual void Show()
        {
            if (!IsShown)
            {
                if (siblings?.Length > 0)
                {
                    foreach (var s in siblings)
                    {
                        if (s == this)
                        {
                            continue;
                        }

                        s.Hide();
                    }
                }
                enabled = true;
                gameObject.SetActive(true);
                onShow?.Invoke();
            }
            // Runs even when the panel was already shown.
            hud?.RequestUpdateHUD();
        }

        public virtual void Hide()
        {
            if (IsShown)
            {
                // When onHide has a call set up in the editor, that call must deactivate the object
                // itself; without one the object is deactivated here.
                enabled = false;
                if (onHide != null && onHide.GetPersistentEventCount() > 0)
                {
                    onHide.Invoke();
                }
                else
                {
                    gameObject.SetActive(false);
                    // Here onHide runs after deactivation and can only hold listeners added from
                    // script.
                    onHide?.Invoke();
                }
            }
        }
    }
}
