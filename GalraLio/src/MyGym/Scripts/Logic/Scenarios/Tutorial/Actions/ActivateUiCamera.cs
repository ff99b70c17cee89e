/*
 * On entering, switches the UI root's camera on or off to match Active, then finishes at once.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ActivateUiCamera : TutorialStep
    {
            public FsmBool Active;
            public override void OnEnter()
            {
                base.OnEnter();
                GUIRoot.instance.UICamera.enabled = Active.Value;
                Finish();
            }
        }
}
