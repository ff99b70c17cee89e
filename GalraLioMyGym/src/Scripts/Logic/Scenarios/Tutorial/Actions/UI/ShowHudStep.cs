/*
 * Brings the HUD back with SuspendAll(false) and finishes immediately.
 */
namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
	public class ShowHudStep : TutorialStep
	{
		public override void OnEnter()
		{
			base.OnEnter();
			Presenter.gui.hud.SuspendAll(false);
			base.Finish();
		}
	}
}
