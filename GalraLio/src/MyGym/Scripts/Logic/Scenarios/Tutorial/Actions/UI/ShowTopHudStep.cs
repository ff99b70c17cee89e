/*
 * Unsuspends the experience element and every currency button and currency counter in the HUD,
 * asks the HUD to refresh and finishes. Other HUD elements keep their suspended state.
 */
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.HUD.Elements;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.HUD.Elements.Counters;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
    public class ShowTopHudStep : TutorialStep
    {
        public override void OnEnter()
        {
            base.OnEnter();
            HUD hud = Presenter.gui.hud;
            hud.Get<ExperienceHudElement>().IsSuspended = false;
            hud.GetAll<CurrencyHudButton>().ForEach((button) => { button.IsSuspended = false; });
            hud.GetAll<HudCurrencyCounter>().ForEach((button) => { button.IsSuspended = false; });
            
            // The refresh comes after the unsuspend calls so it covers the newly shown elements.
            hud.RequestUpdateHUD();
            Finish();
        }
    }
}
