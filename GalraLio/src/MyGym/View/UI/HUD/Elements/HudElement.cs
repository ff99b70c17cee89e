/*
 * Base class for HUD elements that decides whether each one is visible. TryShow ANDs the requested
 * value with the element's HUD mode and game mode flags, the suspended flag and the sliding panel
 * rule, and finally with the subclass's CanBeEnabled. ForceShow applies the result either by
 * toggling the GameObject or through a UIAnimator, then calls OnElementShown so subclasses can
 * react. The HUD, GUIRoot and animator references are looked up lazily on the first TryShow.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    public abstract class HudElement : strange.extensions.mediation.impl.View
    {
        [EditorAssigned]
        [SerializeField, EnumFlags]
        protected GameMode gameModes;

        [EditorAssigned]
        [SerializeField, EnumFlags]
        protected HUDMode hudModes;

        [EditorAssigned]
        [SerializeField]
        protected bool hideWhenSlidingPanelActive;

        /// <summary>
        /// Hud and Gui stay null until Check runs, and only TryShow calls Check.
        /// </summary>
        protected HUD Hud;
        protected GUIRoot Gui;
        private UIAnimator animator;
        private bool isSuspended = false;

        public bool IsSuspended
        {
            get { return isSuspended; }
            set
            {
                // Setting true hides the element at once; setting false does not show it again
                // until the next TryShow.
                isSuspended = value;
                if (value)
                {
                    ForceShow(false);
                }
            }
        }

        protected virtual bool CanBeEnabled
        {
            get { return true; }
        }

        private void Check()
        {
            // Hud marks the lookups as done; if there is no HUD parent, the lookups repeat on
            // every call.
            if (Hud != null) return;
            Hud = GetComponentInParent<HUD>();
            Gui = GetComponentInParent<GUIRoot>();
            animator = GetComponent<UIAnimator>();
        }

        public void TryShow(bool value)
        {
            Check();
            bool show = value;
            // Any shared flag is enough: an element flagged for modes A and B passes while the HUD
            // is in mode B.
            show &= ((hudModes & Hud.Mode) != 0);
            show &= ((gameModes & PersistentCore.gameMode) != 0);
            show &= !IsSuspended;
            show &= !(hideWhenSlidingPanelActive && Hud.IsSomeBottomSlidingPanelActive);
            // CanBeEnabled is only evaluated when every earlier check passed, so subclass getters
            // are not hit while hidden for other reasons.
            if (show)
            {
                show &= CanBeEnabled;
            }
            ForceShow(show);
        }

        public void ForceShow(bool value)
        {
            // Without a UIAnimator, the GameObject is switched directly and no animation plays.
            if (animator == null)
            {
                gameObject.SetActive(value);
            }
            else
            {
                animator.Show(value);
            }
            OnElementShown(value);
        }

        protected virtual void OnElementShown(bool value)
        {
        }
    }
}
