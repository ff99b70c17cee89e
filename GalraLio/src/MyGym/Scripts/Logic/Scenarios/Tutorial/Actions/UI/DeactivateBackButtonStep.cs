/*
 * Polls the HUD on each update until a back button exists, then suspends it and finishes. On exit
 * it unsuspends the button if one was found.
 */
using GalraLio.MyButtons;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
    public class DeactivateBackButtonStep : TutorialStep
    {
        private BackHudButton backHudButton;
        public override void OnUpdate()
        {
            base.OnUpdate();
            // Presenter was set by the base OnEnter, which runs before any update.
            backHudButton = Presenter.gui.hud.Get<BackHudButton>();
            if (backHudButton != null)
            {
                backHudButton.IsSuspended = true;
                Finish();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            if (backHudButton != null) backHudButton.IsSuspended = false;
        }
    }
}
