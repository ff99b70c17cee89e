/*
 * Points the global Loc instance at the localization provider bound under the "DataTables" key, so
 * Loc lookups read from that provider afterwards.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Localization;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup {
    public class SetDataTablesLocalizationCommand : strange.extensions.command.impl.Command {
        [Inject( "DataTables" )]
        public ILocalizationDataProvider LocalizationDataProvider { get; set; }

        public override void Execute() {
            Loc.instance.Init( this.LocalizationDataProvider );
        }
    }
}
