/*
 * HUD button for the juice bar feature, allowed while the feature is available for unlock or
 * pending. Its ActiveText label pulls text from GetUnlockTimerString, which also toggles the
 * badge. It shows the localized "idNew" text when the feature can be unlocked, "idReady" when the
 * pending room timer has run out, and otherwise the remaining time.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using JetBrains.Annotations;
	using GalraLio.MyGym.Data;
	using GalraLio.MyGym.Logic.JuiceBar.Facade;
	using GalraLio.MyGym.Logic.Rooms.Facade;
	using GalraLio.MyGym.Logic.Rooms.Types;
	using UnityEngine;

	public class JuiceBarHudButton : HudButton
	{
		[SerializeField, EditorAssigned]
		protected GameObject badge;

		[SerializeField, EditorAssigned]
		protected ActiveText activeText;

		#region Injections

		[Inject]
		public LogicJuiceBar JuiceBar { get; set; }

		[Inject]
		public IRoomManager RoomManager { get; set; }

		#endregion Injections

		#region Overrides

		protected override bool CanBeEnabled
		{
			get
			{
				var result = JuiceBar.CanUseMyFeature.Type;
				return
					result == GalraLio.MyGym.Logic.CanUseFeatureResult.ResultType.AvailableForUnlock ||
					result == GalraLio.MyGym.Logic.CanUseFeatureResult.ResultType.Pending;
			}
		}

		protected override void OnElementShown(bool value)
		{
			if (this.activeText.textGetter == null)
			{
				// Assigned only on the first show, so later shows keep the same getter.
				this.activeText.textGetter = GetUnlockTimerString;
			}
		}

		#endregion Overrides

		#region Methods

		private string GetUnlockTimerString()
		{
			var juiceBarArg = JuiceBar.CanUseMyFeature;
			if (juiceBarArg.Type == GalraLio.MyGym.Logic.CanUseFeatureResult.ResultType.AvailableForUnlock)
			{
				this.badge.SetActive(true);
				return Loc.Get("idNew");
			}

			if (juiceBarArg.Type == GalraLio.MyGym.Logic.CanUseFeatureResult.ResultType.Pending)
			{
				var skippable = RoomManager.Get<JuiceBarRoom>().Skippable;
				if (skippable != null)
				{
					// A time left of zero or less counts as ready and lights the badge; any
					// positive time hides the badge and is formatted for display.
					if (skippable.TimeLeft <= 0)
					{
						this.badge.SetActive(true);
						return Loc.Get("idReady");
					}

					this.badge.SetActive(false);
					return PrintHelper.GetTimeString(skippable.TimeLeft);
				}
			}

			// Reached when the feature is pending but the room has no skippable, or in any other
			// state; the badge keeps whatever state it had.
			return string.Empty;
		}

		#endregion Methods
	}
}
