/*
 * Tutorial step that either shows an input-blocking rect, optionally filled grey, or hides it, and
 * then finishes immediately.
 */
using UnityEngine.Serialization;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions {
    public class BlockAnyInputSwitchStep : TutorialStep {
        public bool FillWithGreyColor;
        public bool Block;



        public override void OnEnter() {
            base.OnEnter();
            if (Block) {
                Presenter.ShowBlockRect(FillWithGreyColor);
            }
            else {
                Presenter.HideRect();
            }

            // Finish runs on both branches, so this step never waits for player input.
            Finish();
        }
    }
}
