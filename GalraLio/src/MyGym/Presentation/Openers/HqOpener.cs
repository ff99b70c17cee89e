/*
 * On click, opens the HQ window with the settable Options, which are null unless assigned. This
 * happens only when no tutorial is running or the running one is the trainers tutorial sequence.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Stats;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Openers
{
	public class HqOpener : FeatureOpener
	{
		public HqWindowOptions Options { get; set; }

		[Inject]
		public LogicTutorial LogicTutorial { get; set; }

		[Inject]
		public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

		protected override void OnClick(BaseEventData arg)
		{
			if (!LogicTutorial.IsAnyTutorialRunning || LogicTutorial.IsTutorialRunning<Logic.Scenarios.Tutorial.Sequences.TrainersTutorialSequence>()) {
				WindowWithOptionsRequest.Dispatch(WindowTypes.HQ, Options);
			}
		}
	}
}
