// Stand-in for StrangeIoC (strange.extensions.injector.impl): holds a context's injection bindings
// and hands out instances. A later Bind of the same type and name hides the earlier one. Lookups
// fall back to the cross-context binder (shared by all contexts) when this binder has no match.
using System;
using System.Collections.Generic;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    public class InjectionBinder : IInjectionBinder
    {
        private readonly Dictionary<Type, List<InjectionBinding>> bindings = new Dictionary<Type, List<InjectionBinding>>();

        public InjectionBinder()
        {
            injector = new Injector();
            injector.binder = this;
        }

        public IInjector injector { get; set; }

        /// <summary>The binder that receives CrossContext() bindings; null or this for the first context.</summary>
        public IInjectionBinder CrossContextBinder { get; set; }

        public IInjectionBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public IInjectionBinding Bind(Type key)
        {
            return new InjectionBinding(this).Bind(key);
        }

        internal void Register(InjectionBinding binding, Type key)
        {
            List<InjectionBinding> list;
            if (!bindings.TryGetValue(key, out list))
            {
                list = new List<InjectionBinding>();
                bindings[key] = list;
            }
            list.Add(binding);
        }

        internal void Remove(InjectionBinding binding)
        {
            foreach (var key in binding.keys)
            {
                List<InjectionBinding> list;
                if (bindings.TryGetValue(key, out list)) list.Remove(binding);
            }
        }

        internal void MoveToCrossContext(InjectionBinding binding)
        {
            var cross = CrossContextBinder as InjectionBinder;
            if (cross == null || cross == this || binding.owner != this) return;
            Remove(binding);
            binding.owner = cross;
            foreach (var key in binding.keys) cross.Register(binding, key);
        }

        /// <summary>The newest binding of key with that name here, else in the cross-context binder; null if none.</summary>
        public InjectionBinding GetBinding(Type key, object name)
        {
            List<InjectionBinding> list;
            if (bindings.TryGetValue(key, out list))
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (Equals(list[i].name, name)) return list[i];
                }
            }
            var cross = CrossContextBinder as InjectionBinder;
            return cross != null && cross != this ? cross.GetBinding(key, name) : null;
        }

        public object GetInstance(Type key)
        {
            return GetInstance(key, null);
        }

        public object GetInstance(Type key, object name)
        {
            var binding = GetBinding(key, name);
            if (binding == null)
            {
                throw new InjectionException("No injection binding for type " + key.FullName +
                                             (name != null ? " with name '" + name + "'" : " (unnamed)") + ".");
            }
            var inj = injector as Injector;
            if (inj == null) throw new InjectionException("The injection binder has no injector that can build instances.");
            return inj.Instantiate(binding, key);
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T), null);
        }

        public T GetInstance<T>(object name)
        {
            return (T)GetInstance(typeof(T), name);
        }

        public void Unbind<T>()
        {
            Unbind(typeof(T), null);
        }

        public void Unbind<T>(object name)
        {
            Unbind(typeof(T), name);
        }

        /// <summary>Removes this binder's bindings of key with that name (the other keys of a shared binding stay).</summary>
        public void Unbind(Type key, object name)
        {
            List<InjectionBinding> list;
            if (!bindings.TryGetValue(key, out list)) return;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (!Equals(list[i].name, name)) continue;
                list[i].keys.Remove(key);
                list.RemoveAt(i);
            }
        }

        /// <summary>Removes exactly this binding (used for the short-lived bindings of signal values).</summary>
        internal void RemoveBinding(IInjectionBinding binding)
        {
            var b = binding as InjectionBinding;
            if (b != null) b.owner.Remove(b);
        }
    }
}
