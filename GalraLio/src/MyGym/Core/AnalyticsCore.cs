/*
 * Obsolete scene component that publishes itself through a static instance and keeps its
 * GameObject across scene loads, so other code can reach the injected analytics service. The last
 * instance to run Awake replaces instance.
 */
#region

using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Analytics;

#endregion

namespace GalraLio.MyGym.Core
{
    [System.Obsolete]
    public class AnalyticsCore : strange.extensions.mediation.impl.View
    {
        public static AnalyticsCore instance { get; private set; }
        [Inject]
        public IAnalytics Analytics { get; set; }

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        protected override void Start()
        {
            base.Start();
            DontDestroyOnLoad(gameObject);
        }
    }
}
