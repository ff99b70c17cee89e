/*
 * Base for HUD widgets that decide for themselves whether to appear. TryShow combines the
 * requested visibility with editor-set filters: HUD mode and game mode masks, suspension, sliding
 * panels and a minimum player level. It then checks the subclass's CanBeEnabled. ForceShow applies
 * the result, either through a UIAnimator or by toggling the GameObject.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using JetBrains.Annotations;
    using Logic.Core;
    using UnityEngine;

    public abstract class HudElement : strange.extensions.mediation.impl.View
    {
        protected HUD Hud;
        protected GUIRoot Gui;

        private UIAnimator animator;
        private bool isSuspended;
        [EditorAssigned, EnumFlags, SerializeField]
        protected GameMode gameModes;
        [EnumFlags, EditorAssigned, SerializeField]
        protected HUDMode hudModes;
        [SerializeField, EditorAssigned]
        protected bool hideWhenSlidingPanelActive;
        [SerializeField, EditorAssigned]
        protected int minLevel;

        public bool SuspendOnTutorial
        {
            get { return suspendOnTutorial; }
        }

        [EditorAssigned, SerializeField]
        private bool suspendOnTutorial;

        public bool IsSuspended
        {
            get { return isSuspended; }
            set
            {
                // Suspending hides the element at once; clearing the flag does not show it again,
                // which waits for the next TryShow.
                isSuspended = value;
                if (value)
                {
                    ForceShow(false);
                }
            }
        }

        /// <summary>
        /// Consulted last, and only when every other filter has passed.
        /// </summary>
        protected virtual bool CanBeEnabled
        {
            get { return true; }
        }
        
        private void Check()
        {
            // Lookups run only once; a non-null Hud marks that the parent HUD, GUIRoot and
            // animator are already cached.
            if (Hud != null)
            {
                return;
            }

            Hud = GetComponentInParent<HUD>();
            Gui = GetComponentInParent<GUIRoot>();
            animator = GetComponent<UIAnimator>();
        }

        public void TryShow(bool value)
        {
            Check();

            var show = value;
            var gameMode = Gui.Game.IsInMainMode ? GameMode.Main : GameMode.Visit;

            // The masks are flag sets, so the element passes when any of its selected modes
            // matches the current one; for example, a mask holding both Main and Visit passes in
            // either game mode.
            show &= (hudModes & Hud.Mode) != 0;
            show &= (gameModes & gameMode) != 0;
            show &= !IsSuspended;
            show &= !hideWhenSlidingPanelActive || !Hud.IsSomeBottomSlidingPanelActive;
            show &= Gui.PlayerProfile.level >= minLevel;
            
            if (show)
            {
                show &= CanBeEnabled;
            }

            ForceShow(show);
        }

        public void ForceShow(bool value)
        {
            // Unity's overloaded check is false once the object has been destroyed, so nothing is
            // touched in that case.
            if (!gameObject)
            {
                return;
            }

            if (animator == null)
            {
                gameObject.SetActive(value);
            }
            else
            {
                animator.Show(value);
            }

            // Subclasses hear the applied state in both the animator branch and the SetActive
            // branch.
            OnElementShown(value);
        }

        protected virtual void OnElementShown(bool value)
        {
        }
    }
}
