/*
 * Passes Unity's OnApplicationPause callback on to the injected ApplicationPausedSignal: true on
 * pause, false on resume, and skipped while nothing is injected.
 */
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Core.Strange
{
    public class PauseListener : strange.extensions.mediation.impl.View
    {
        [Inject]
        public ApplicationPausedSignal ApplicationPausedSignal { get; set; }

        private void OnApplicationPause(bool pause)
        {
            ApplicationPausedSignal?.Dispatch(pause);
        }
    }
}
