/*
 * Finishes on the first update in which the club is not in editing mode, which may be the very
 * first update.
 */
namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class WaitTillClubEditCompleteStep : TutorialStep
    {
        public override void OnUpdate()
        {
            base.OnUpdate();
            if (!Presenter.IsClubInEditingMode())
            {
                Finish();
            }
        }
    }
}
