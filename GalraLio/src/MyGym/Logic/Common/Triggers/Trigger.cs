/*
 * Defines triggers, which are conditions that raise a `Triggered` event once met, and a generic
 * base that copies progress between triggers of the same type. `Prepare` injects dependencies and
 * then calls `Subscribe`. A subclass's `Check` or its subscriptions call `Activate`, which sets
 * `HasTriggered` and raises the event. `Dispose` clears the flag and unsubscribes. `Reset`
 * separately detaches every listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Logic.Common.Triggers
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class Trigger
    {
        /// <summary>
        /// Starting with an empty delegate means `Triggered()` in `Activate` runs even when nobody
        /// has subscribed; `Reset` restores this same state.
        /// </summary>
        public event Action Triggered = () => { };

        public bool HasTriggered { get; private set; }

        public abstract void Check();

        public void Prepare(IInjectionBinder binder)
        {
            // Injection happens before `Subscribe`, so injected members are already set when a
            // subclass subscribes.
            binder.injector.Inject(this, false);
            Subscribe();
        }

        protected void Activate()
        {
            HasTriggered = true;
            Triggered();
        }

        public void Dispose()
        {
            // Listeners on `Triggered` stay attached; only `Reset` removes them.
            HasTriggered = false;
            Unsubscribe();
        }

        public void Reset()
        {
            // Drops every subscriber at once but leaves `HasTriggered` as it is.
            Triggered = () => { };
        }

        public virtual void ImportProgressFrom(List<Trigger> triggers)
        {

        }

        protected virtual void Subscribe()
        {

        }

        protected virtual void Unsubscribe()
        {

        }
    }

    /// <summary>
    /// `T` is the subclass itself, so the typed overload receives triggers of its own concrete
    /// kind.
    /// </summary>
    public abstract class Trigger<T> : Trigger where T : Trigger<T>
    {
        public override void ImportProgressFrom(List<Trigger> triggers)
        {
            if (triggers == null)
                return;

            // `OfType<T>` skips null entries and triggers of other kinds; each matching trigger is
            // passed to the typed overload in list order.
            foreach (T trigger in triggers.OfType<T>())
            {
                ImportProgressFrom(trigger);
            }
        }

        protected abstract void ImportProgressFrom(T trigger);
    }
}
