// Stand-in for StrangeIoC (strange.extensions.injector.impl): one injection binding, built fluently
// (Bind<A>().Bind<B>().To<C>().ToSingleton().ToName(n).CrossContext()). All its keys share it, so a
// singleton or value is the same object under every key.
using System;
using System.Collections.Generic;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    public class InjectionBinding : IInjectionBinding
    {
        internal readonly List<Type> keys = new List<Type>();
        internal InjectionBinder owner;
        internal Type concrete;
        internal object value;
        internal bool hasValue;
        internal bool valueNeedsInjection;
        internal bool isSingleton;
        internal object singleton;

        public InjectionBinding(InjectionBinder owner)
        {
            this.owner = owner;
        }

        public object name { get; private set; }

        public bool isCrossContext { get; private set; }

        public IInjectionBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public IInjectionBinding Bind(Type key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (!keys.Contains(key))
            {
                keys.Add(key);
                owner.Register(this, key);
            }
            return this;
        }

        public IInjectionBinding To<T>()
        {
            return To(typeof(T));
        }

        /// <summary>A type is the concrete type to build; any other object is the value itself.</summary>
        public IInjectionBinding To(object o)
        {
            if (o is Type t)
            {
                concrete = t;
                return this;
            }
            return ToValue(o);
        }

        /// <summary>The value is injected once, when it is first handed out.</summary>
        public IInjectionBinding ToValue(object o)
        {
            value = o;
            hasValue = true;
            valueNeedsInjection = o != null;
            return this;
        }

        public IInjectionBinding ToSingleton()
        {
            isSingleton = true;
            return this;
        }

        public IInjectionBinding ToName(object n)
        {
            name = n;
            return this;
        }

        /// <summary>Moves the binding to the binder shared by every context (the first context's).</summary>
        public IInjectionBinding CrossContext()
        {
            isCrossContext = true;
            owner.MoveToCrossContext(this);
            return this;
        }

        public override string ToString()
        {
            return "InjectionBinding [" + string.Join(", ", keys) + "]" + (name != null ? " named '" + name + "'" : "");
        }
    }
}
