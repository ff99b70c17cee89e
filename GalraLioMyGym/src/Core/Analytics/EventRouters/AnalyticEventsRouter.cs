/*
 * Base for routers that turn game signals into IAnalytics calls. After injection, Init lets the
 * subclass subscribe. Removal of the game mode context then triggers Dispose, which detaches from
 * that signal and lets the subclass unsubscribe.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;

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

        private void Dispose()
        {
            GameModeContextRemoved?.RemoveListener(Dispose);
            Unsubscribe();
        }

        protected abstract void Subscribe();
        protected abstract void Unsubscribe();
    }
}
