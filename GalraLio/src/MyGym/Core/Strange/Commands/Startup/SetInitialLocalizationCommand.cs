/*
 * Initializes the global Loc instance from the provider bound under the "Initial" key, then shows
 * a tip on the splash screen. Loc is set up before ShowTip is called.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Localization;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup {
    public class SetInitialLocalizationCommand : strange.extensions.command.impl.Command {
        [Inject( "Initial" )]
        public ILocalizationDataProvider LocalizationDataProvider { get; set; }

        [Inject]
        public ISplash Splash { get; set; }

        public override void Execute() {
            Loc.instance.Init( this.LocalizationDataProvider );
            this.Splash.ShowTip( true );
        }
    }
}
