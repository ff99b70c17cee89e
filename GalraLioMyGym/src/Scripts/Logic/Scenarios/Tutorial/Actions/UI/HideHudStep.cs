/*
 * Hides the HUD with SuspendAll(true) and finishes at once; ShowHudStep makes the matching false
 * call.
 */
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
	/// <summary>
	/// Спрятать HUD.
	/// </summary>
	public class HideHudStep : TutorialStep
	{
		public override void OnEnter()
		{
			base.OnEnter();
			Presenter.gui.hud.SuspendAll(true);
			base.Finish();
		}
	}
}
