/*
 * Forwards Unity's application focus and pause callbacks into injected StrangeIoC signals, passing
 * on the bool that Unity supplies. On quit it sends an "Application Quit" game event to analytics
 * with the seconds elapsed since startup.
 */
using JetBrains.Annotations;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Core.Strange
{
    /// <summary>
    /// This custom view allows handling game events like OnApplicationPause
    /// etc. using StrangeIoC dispatching system
    /// </summary>
    public class UnityEventsListener : strange.extensions.mediation.impl.View
    {
        [Inject]
        public ApplicationPausedSignal ApplicationPausedSignal
        {
            get;
            set;
        }

        [Inject]
        public ApplicationFocusSignal ApplicationFocusSignal
        {
            get;
            set;
        }

        [Inject]
        public IInjectionBinder Binder
        {
            get;
            set;
        }

        /// <summary>
        /// The null-conditional skips dispatch while the signal property is still unset.
        /// </summary>
        [UsedImplicitly]
        private void OnApplicationFocus(bool hasFocus)
        {
            ApplicationFocusSignal?.Dispatch(hasFocus);
        }

        [UsedImplicitly]
        private void OnApplicationPause(bool pause)
        {
            ApplicationPausedSignal?.Dispatch(pause);
        }

        [UsedImplicitly]
        private void OnApplicationQuit()
        {
            // Analytics is looked up from the binder at quit time rather than injected, and the ?.
            // on the next call sends nothing if that lookup returns null.
            var analytics = Binder.GetInstance<IAnalytics>();
            // The event name and the "Time" key must match what analytics handlers look for by
            // name; the value is a float in real seconds, for example 125.5 after about two
            // minutes.
            analytics?.GameEvent(
                "Application Quit", 
                new GameEventParam("Time", Time.realtimeSinceStartup)
                );
        }
    }
}
