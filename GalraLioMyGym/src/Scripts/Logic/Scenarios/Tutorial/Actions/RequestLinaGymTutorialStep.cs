/*
 * Sets LinaGymTutorialNeeded to true on the injected shared tutorial state and finishes at once.
 */
using GalraLio.MyGym.Logic.Tutorial;
using HutongGames.PlayMaker;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	public class RequestLinaGymTutorialStep : TutorialStep
	{
		[Inject]
		public TutorialSharedState TutorialSharedState { get; set; }

		public override void OnEnter()
		{
			base.OnEnter();
			this.TutorialSharedState.LinaGymTutorialNeeded = true;
			base.Finish();
		}
	}
}
