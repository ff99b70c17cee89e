/*
 * Sets the shared tutorial flag LinaGymTutorialNeeded to true and finishes at once.
 */
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{

    public class RequestLinaGymTutorialStep : TutorialStep
    {
        public RequestLinaGymTutorialStep() { }
        [Inject]
        public TutorialSharedState TutorialSharedState { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            TutorialSharedState.LinaGymTutorialNeeded = true;
            Finish();
        }

    }
}
