/*
 * Resets the injected shared tutorial state and finishes at once; RequestLinaGymTutorialStep
 * writes into the same state.
 */
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ResetTutorialSharedStateStep : TutorialStep
    {
        public ResetTutorialSharedStateStep() { }

        [Inject]
        public TutorialSharedState TutorialSharedState { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            TutorialSharedState.Reset();
            Finish();
        }
    }
}
