/*
 * Picks, from a handler array a subclass supplies, the handler for a destination, and injects
 * dependencies into every handler when the factory is post-constructed.
 */
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.View.Actors.DestinationConverters
{
    public abstract class BaseHandlerFactoryOf<T>
    {
        protected abstract ICanHandle<T>[] Handlers { get; }

        [Inject] public IInjectionBinder Binder { get; set; }

        public T GetterFor(Destination destination)
        {
            // Types are compared exactly, so a subclass of a handled destination type matches
            // nothing, and First then throws because no handler was found.
            return Handlers.First(getter => getter.CanHandleType == destination.GetType()).Self;
        }

        [PostConstruct]
        public void Init()
        {
            foreach (var handler in Handlers)
            {
                Binder.injector.Inject(handler);
            }
        }
    }
}
