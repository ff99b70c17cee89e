/*
 * Resets the injected TutorialSharedState when the FSM enters this step and finishes at once, so
 * the scenario moves straight on.
 */
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    /// <summary>
    /// [PlayMaker actions]
    /// </summary>
    public class ResetTutorialSharedStateStep : TutorialStep
    {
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
