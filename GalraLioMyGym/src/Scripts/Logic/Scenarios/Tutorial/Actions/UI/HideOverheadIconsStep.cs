/*
 * Finds the active "_OverheadUIHUD" object, keeps it in Result, and deactivates it.
 * ShowOverheadIconsStep needs that stored reference, because Find cannot locate inactive objects.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
	/// <summary>
	/// Спрятать оверхед иконки.
	/// </summary>
	public class HideOverheadIconsStep : TutorialStep
	{
		public FsmGameObject Result;

		public override void OnEnter()
		{
			base.OnEnter();
			GameObject gameObject = GameObject.Find("_OverheadUIHUD");
			this.Result.Value = gameObject;
			gameObject.SetActive(false);
			base.Finish();
		}
	}
}
