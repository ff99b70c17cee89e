/*
 * Polls on each update for a game object named Cancel_left that has a Button, makes it
 * non-interactable and finishes. Nothing restores the button on exit.
 */
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
    public class DeactivateCancelBuyStep: TutorialStep
    {
        public override void OnUpdate()
        {
            base.OnUpdate();
            var button = GameObject.Find("Cancel_left")?.GetComponent<Button>();
            if (button != null)
            {
                button.interactable = false;
                Finish();
            }
            
        }
    }
}
