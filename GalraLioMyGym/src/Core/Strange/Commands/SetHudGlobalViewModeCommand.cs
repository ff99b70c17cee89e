/*
 * Passes the injected bool to SetGlobalView on the HUD mode strategy; if GUIRoot, its hud or the
 * strategy is null, nothing happens.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Commands
{
    public class SetHudGlobalViewModeCommand : Command
    {
        [Inject]
        public bool SwitchToGlobalView { get; set; }

        public override void Execute()
        {
            GUIRoot.instance?.hud?.ModeSelectStrategy?.SetGlobalView(SwitchToGlobalView);
        }
    }
}
