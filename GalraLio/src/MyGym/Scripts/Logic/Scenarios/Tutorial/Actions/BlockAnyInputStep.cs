/*
 * Shows a blocking rectangle, grey-filled when FillWithGreyColor is set, on entering the state and
 * finishes at once; the rectangle stays until the state exits.
 */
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
