/*
 * Runs the scene object installer of each active addon, loading each installer from Resources by
 * addon name.
 */
using GalraLio.MyGym.Modules;
using UnityEngine;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class InstantiateSceneObjectsFromModulesCommand : Command
    {
        /// <summary>
        /// Example: an addon named "Shop" is loaded from "Installers/Shop".
        /// </summary>
        private const string installersLocation = "Installers/{0}";

        [Inject]
        public GameContextInstallersHolder InstallersHolder { get; set; }

        public override void Execute()
        {
            foreach (string addonName in InstallersHolder.ActiveAddons)
            {
                SceneObjectInstaller installer =
                    Resources.Load<SceneObjectInstaller>(string.Format(installersLocation, addonName));

                // Addons without an installer asset are skipped without error.
                if (installer != null)
                {
                    installer.Install();
                }
            }
        }
    }
}
