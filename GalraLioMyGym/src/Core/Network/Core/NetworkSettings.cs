/*
 * Fills BootRequestUri once the settings asset is loaded: first the release boot file under
 * bootHostURLPath, then, in DEBUG builds only, the debug boot file, unless running in the editor
 * with useReleaseServerInEditor set.
 */
using System.Diagnostics;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Strange.Entities;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Core
{
    public class NetworkSettings : InspectorSettings<NetworkCoreSettings>
    {
        protected override void OnLoaded()
        {
            Data.BootRequestUri = $"{Data.bootHostURLPath}/mygym-boot.json";
            SetDebugUri();
        }

        /// <summary>
        /// The Conditional attribute removes the call itself from builds without DEBUG, so the
        /// release path set just before stays.
        /// </summary>
        [Conditional("DEBUG")]
        private void SetDebugUri()
        {
            if (Application.isEditor && Data.useReleaseServerInEditor)
            {
                return;
            }

            Data.BootRequestUri = $"{Data.bootHostURLPath}/mygym-debug-boot.json";
        }
    }
}
