/*
 * Command that passes an injected flag to the HUD's mode-select strategy, switching the HUD into
 * or out of global view.
 */
namespace GalraLio.MyGym.Core.Strange.Commands {
    using strange.extensions.command.impl;
    using Commands;
    using View.UI;
    using View.UI.HUD;
    using View.UI.Windows;

    public class SetHudGlobalViewModeCommand : Command {
        [Inject] public bool SwitchToGlobalView { get; set; }

        public override void Execute() {
            // Any link in the chain (the root, the HUD or the strategy) can be absent, for example
            // before the GUI exists, so the command returns without doing anything instead of
            // throwing.
            if (GUIRoot.instance == null) return;
            var hud = GUIRoot.instance.hud;

            if (hud == null) return;
            var hudModeSelectStrategy = hud.ModeSelectStrategy;

            if (hudModeSelectStrategy == null) return;
            hudModeSelectStrategy.SetGlobalView(SwitchToGlobalView);
        }
    }
}
