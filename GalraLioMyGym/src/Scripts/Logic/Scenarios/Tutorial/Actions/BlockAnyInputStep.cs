/*
 * Tutorial step that shows the presenter's blocking rectangle, optionally grey-filled, finishes at
 * once, and hides the rectangle when its state exits.
 */
using JetBrains.Annotations;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class BlockAnyInputStep : TutorialStep
    {
        public bool FillWithGreyColor;
        
        public override void OnEnter()
        {
            base.OnEnter();
            Presenter.ShowBlockRect(FillWithGreyColor);
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            Presenter.HideRect();
        }
    }
}
