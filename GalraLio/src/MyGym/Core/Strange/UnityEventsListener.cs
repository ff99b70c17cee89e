/*
 * Turns Unity's application callbacks into game events: pause changes are dispatched through
 * ApplicationPausedSignal, and on quit an analytics game event records the real time since
 * startup.
 */
namespace GalraLio.MyGym.Core.Strange
{
    using JetBrains.Annotations;
    using Analytics;
    using Signals;
    using strange.extensions.mediation.impl;

    public class UnityEventsListener : View
    {
        [Inject]
        public ApplicationPausedSignal ApplicationPausedSignal { get; set; }

        [Inject]
        public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }

        [UsedImplicitly]
        private void OnApplicationPause(bool pause)
        {
            ApplicationPausedSignal?.Dispatch(pause);
        }
        
        [UsedImplicitly]
        private void OnApplicationQuit()
        {
            // The analytics instance is taken from the binder when the app quits rather than
            // injected; the ?. on the next line skips the event if the binder returns null.
            var analytics = Binder.GetInstance<IAnalytics>();
            analytics?.GameEvent("Application Quit", "Time", UnityEngine.Time.realtimeSinceStartup);
        }
    }
}
