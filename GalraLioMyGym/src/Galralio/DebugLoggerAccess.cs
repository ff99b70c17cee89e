using UnityEngine;

namespace GalraLio
{
    /// <summary>
    /// Debug.Logger here resolves to the internal field of GalraLio.Debug, so this class makes that
    /// logger readable and replaceable from outside the assembly.
    /// </summary>
    public static class DebugLoggerAccess
    {
        public static ILogger Logger
        {
            get => Debug.Logger;
            set => Debug.Logger = value;
        }
    }
}
