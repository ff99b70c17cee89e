/*
 * A HUD button that can be enabled only in the demo level or while the HUD is in editing mode; on
 * click it runs the base click handling and then dispatches the injected BackButtonClicked signal.
 */
using UnityEngine;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine.UI;


namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class BackHudButton : HudButton
    {
        [Inject]
        public BackButtonClicked BackButtonClicked { get; set; }

        protected override bool CanBeEnabled
        {
            get { return PersistentCore.gameMode == GameMode.DemoLevel || Hud.Mode == HUDMode.Editing; }
        }

        protected override void OnClick()
        {
            base.OnClick();

            BackButtonClicked.Dispatch();
        }
    }
}
