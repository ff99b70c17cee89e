/*
 * Initializes the shared Loc localization instance with the localization provider injected under
 * the "DataTables" name, completing synchronously.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Localization;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using strange.extensions.command.impl;
    using strange.framework.api;

    public class SetDataTablesLocalizationCommand : Command
    {
        [Inject("DataTables")]
        public ILocalizationDataProvider LocalizationDataProvider { get; set; }

        public override void Execute()
        {
            Loc.instance.Init(LocalizationDataProvider);
        }
    }
}
