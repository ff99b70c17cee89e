/*
 * Initializes the shared Loc instance with the provider injected under the "Initial" name, then
 * tells the splash screen to show its tip.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Localization;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using strange.extensions.command.impl;
using strange.framework.api;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class SetInitialLocalizationCommand : Command
    {
        [Inject("Initial")]
        public ILocalizationDataProvider LocalizationDataProvider { get; set; }

        [Inject]
        public ISplash Splash { get; set; }

        public override void Execute()
        {
            Loc.instance.Init(LocalizationDataProvider);

            Splash.ShowTip(true);
        }
    }
}
