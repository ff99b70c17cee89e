/*
 * Base for routers that forward game signals to analytics. After injection, Init calls the
 * subclass's Subscribe and registers Dispose on GameModeContextRemoved. When that signal fires,
 * Dispose removes its own listener and then calls Unsubscribe.
 */
using GalraLio.MyGym.Core.Strange;

namespace GalraLio.MyGym.Core.Analytics.EventRouters
{
    public abstract class AnalyticEventsRouter
    {
        [Inject]
        public IAnalytics Analytics { get; set; }

        [Inject]
        public GameModeContextRemoved GameModeContextRemoved { get; set; }

        [PostConstruct]
        public void Init()
        {
            Subscribe();
            GameModeContextRemoved.AddListener(Dispose);
        }

        void Dispose()
        {
            if (GameModeContextRemoved != null)
            {
                GameModeContextRemoved.RemoveListener(Dispose);
            }

            Unsubscribe();
        }

        protected abstract void Subscribe();
        protected abstract void Unsubscribe();
    }
}
