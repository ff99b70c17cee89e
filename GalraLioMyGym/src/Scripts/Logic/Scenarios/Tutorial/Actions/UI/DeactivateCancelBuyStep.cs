/*
 * Each update looks for a scene object named "Cancel_left" that has a Button. Once found, the
 * button is made non-interactable and the step finishes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
    public class DeactivateCancelBuyStep : TutorialStep
    {
        public override void OnUpdate()
        {
            base.OnUpdate();
            // GameObject.Find only sees active objects, so an inactive button keeps the step
            // waiting.
            var button = GameObject.Find("Cancel_left")?.GetComponent<Button>();
            if (button == null)
            {
                return;
            }

            button.interactable = false;
            this.Finish();
        }
    }
}
