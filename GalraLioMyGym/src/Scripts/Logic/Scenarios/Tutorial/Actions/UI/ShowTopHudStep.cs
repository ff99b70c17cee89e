/*
 * Unsuspends the experience element, every currency button and every currency counter, then
 * requests a HUD update and finishes. Unlike ShowHudStep's SuspendAll(false), other HUD elements
 * keep their suspended state.
 */
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.HUD.Elements;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.HUD.Elements.Counters;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
	public class ShowTopHudStep : TutorialStep
	{
		public override void OnEnter()
		{
			base.OnEnter();
			HUD hud = Presenter.gui.hud;
			hud.Get<ExperienceHudElement>().IsSuspended = false;
			hud.GetAll<CurrencyHudButton>().ForEach(delegate(CurrencyHudButton button)
			{
				button.IsSuspended = false;
			});
			hud.GetAll<HudCurrencyCounter>().ForEach(delegate(HudCurrencyCounter button)
			{
				button.IsSuspended = false;
			});
			hud.RequestUpdateHUD();
			base.Finish();
		}
	}
}
