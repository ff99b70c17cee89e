// Stand-in for StrangeIoC (strange.extensions.injector.impl): an [Inject] point of type
// LazyInject<T> receives a holder whose Value is fetched from the binder on first use (with the
// point's name), for bindings that are made later than the injection.
using System;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    public class LazyInject<T>
    {
        private readonly IInjectionBinder binder;
        private readonly object name;
        private bool resolved;
        private T value;

        internal LazyInject(IInjectionBinder binder, object name)
        {
            this.binder = binder;
            this.name = name;
        }

        public T Value
        {
            get
            {
                if (!resolved)
                {
                    value = (T)binder.GetInstance(typeof(T), name);
                    resolved = true;
                }
                return value;
            }
        }
    }

    internal static class LazyInjectFactory
    {
        public static bool IsLazy(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(LazyInject<>);
        }

        public static object Create(Type lazyType, IInjectionBinder binder, object name)
        {
            return Activator.CreateInstance(lazyType, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                                            null, new[] { binder, name }, null);
        }
    }
}
