/*
 * Runs the window where the player unpacks a batch of Christmas gifts. On open it disables the
 * HUD's mode selection and all HUD window openers, seeds the view model's total and remaining
 * counts, writes the total into a PlayMaker state machine, and signals that setup is done. It then
 * calls the view model's opening analytics. Hiding the window turns the HUD back on.
 */
#region

using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;

#endregion

namespace GalraLio.MyGym.Addons.Xmas.UI.Windows
{
    public class ChristmasGiftWindow : Window<ChristmasGiftWindowViewModel, ChristmasGiftWindowOptions>
    {
        /// <summary>
        /// Set in the inspector. The state machine must define an int variable "GiftMax" and handle
        /// the "SetupDone" event.
        /// </summary>
        public PlayMakerFSM WindowFsm;
        
        public override WindowTypes Type
        {
            get { return WindowTypes.ChristmasGiftWindow; }
        }

        protected override ChristmasGiftWindowOptions DefaultOptions
        {
            get
            {
                var options = new ChristmasGiftWindowOptions();
                // Used when the window opens without options.
                options.GiftCount = 10;
                return options;
            }
        }

        protected override void ParseOptions(ChristmasGiftWindowOptions options)
        {
            SwitchHud(false);
            ViewModel.GiftCount = options.GiftCount;
            ViewModel.GiftsLeft = options.GiftCount;
            // GiftMax is written before "SetupDone" is sent, so the state machine sees the final
            // count when it reacts to the event.
            WindowFsm.FsmVariables.GetFsmInt("GiftMax").Value = options.GiftCount;
            WindowFsm.SendEvent("SetupDone");
            ViewModel.OnWindowOpening();
        }

        private static void SwitchHud(bool enable)
        {
            // Passes the inverse of enable, so disabling the HUD calls SetNone(true). Expects a
            // HUD object to be in the scene.
            FindObjectOfType<HUD>().ModeSelectStrategy.SetNone(!enable);
            
            // Finds every active HudWindowOpener and toggles each component's enabled flag, so the
            // other windows cannot be opened while this one is up.
            var hudWindowOpeners = FindObjectsOfType<HudWindowOpener>();
            foreach (var windowOpener in hudWindowOpeners)
            {
                windowOpener.enabled = enable;
            }
        }

        protected override void OnHide()
        {
            // Base hide runs first, and only then is the HUD re-enabled.
            base.OnHide();
            SwitchHud(true);
        }
    }
}
