/*
 * Opens the wheel of fortune. Preparing the click handler also sets the wheel view on the same
 * object so its overhead UI action runs this OnClick with null data. While the wheel is
 * unavailable, a click only shows the unlock-level message. Otherwise, unless another tutorial is
 * running or the timer still has seconds left, it randomizes the wheel's items and then shows the
 * wheel presenter's view.
 */
using GalraLio.MyGym.Core.Strange.Commands.Debug;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.WheelOfFortune;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace GalraLio.MyGym.Presentation.Openers
{
	public class WheelOfFortuneOpener : FeatureOpener
	{
		[Inject] public LogicWheelOfFortune WheelOfFortune { get; set; }
		[Inject] public LogicTutorial LogicTutorial { get; set; }

		protected override void PrepareClickHandler()
		{
			base.PrepareClickHandler();

			var wheelOfFortuneView = GetComponent<WheelOfFortuneView3d>();
			wheelOfFortuneView.overheadUiAction = delegate { OnClick(null); };
		}

		protected override void OnClick(BaseEventData arg)
		{
			if (!WheelOfFortune.IsAvailable) {
				var gui = FindObjectOfType<GUIRoot>();
				// The unlock level is appended after a space, so level 5 adds " 5" to the end of
				// the message text.
				gui.confirmWnd.OnCustom(Loc.Get("WOFWilUnlockAtHeader"), Loc.Get("WOFWilUnlockAtMsg") + string.Format(" {0}", WheelOfFortune.LevelOfUnlock));
				return;
			}

			if (LogicTutorial.IsAnyTutorialRunning && !LogicTutorial.IsTutorialRunning<Logic.Scenarios.Tutorial.WheelOfFortuneTutorialSequence>())
				return;

			// A null timer, or one with zero or fewer seconds to finish, lets the click through.
			if (WheelOfFortune.Timer != null && WheelOfFortune.Timer.SecondsToFinish > 0)
				return;

			WheelOfFortune.RandomizeItems();
			FindObjectOfType<Presentation.Facades.PresentationWheelOfFortune>().ShowView();
		}
	}
}
