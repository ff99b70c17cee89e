/*
 * Each update looks up the HUD back button; once it exists, the step suspends it and finishes.
 * OnExit lifts the suspension on that same stored button, so leaving the state restores it.
 */
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
	/// <summary>
	/// Выключить кнопку "Назад" в HUD.
	/// </summary>
	public class DeactivateBackButtonStep : TutorialStep
	{
		/// <summary>
		/// Кнопка для отключения.
		/// </summary>
		private BackHudButton backHudButton;

		public override void OnUpdate()
		{
			base.OnUpdate();
			this.backHudButton = Presenter.gui.hud.Get<BackHudButton>();
			if (this.backHudButton == null)
			{
				return;
			}
			this.backHudButton.IsSuspended = true;
			base.Finish();
		}

		public override void OnExit()
		{
			base.OnExit();
			if (this.backHudButton != null)
			{
				this.backHudButton.IsSuspended = false;
			}
		}
	}
}
