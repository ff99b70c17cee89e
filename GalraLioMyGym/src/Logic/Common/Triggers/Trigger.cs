/*
 * Defines a base for conditions that raise a Triggered event once met. Prepare injects
 * dependencies and then calls Subscribe; subclasses implement Check and call Activate, which sets
 * HasTriggered before raising the event; Dispose clears the flag and calls Unsubscribe. The
 * generic form filters a list down to triggers of its own type and imports progress from each of
 * them in list order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Logic.Common.Triggers
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class Trigger
    {
        public event Action Triggered = delegate { };

        public bool HasTriggered
        {
            get;
            private set;
        }

        public abstract void Check();

        public void Prepare(IInjectionBinder binder)
        {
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
            HasTriggered = false;

            Unsubscribe();
        }

        public void Reset()
        {
            // Replaces the handler list with an empty delegate, dropping every subscriber;
            // HasTriggered is left unchanged.
            Triggered = delegate { };
        }
        public virtual void ImportProgressFrom(List<Trigger> triggers)
        {
        }

        protected virtual void Subscribe() { }
        protected virtual void Unsubscribe() { }
    }

    public abstract class Trigger<T> : Trigger where T : Trigger<T>
    {
        protected abstract void ImportProgressFrom(T trigger);

        public override void ImportProgressFrom(List<Trigger> triggers)
        {
            if (triggers == null)
            {
                return;
            }

            foreach (var trigger in triggers.OfType<T>())
            {
                ImportProgressFrom(trigger);
            }
        }
    }
}
