using System;

namespace GalraLio.MyGym.Core.Network.Requests
{
    /// <summary>
    /// The app versions the server accepts, from the boot data: below Minimal the app must be
    /// updated; below Required it still runs but is told a newer API exists.
    /// </summary>
    public class SupportedVersion
    {
        public Version Minimal { get; set; }

        public Version Required { get; set; }
    }
}
