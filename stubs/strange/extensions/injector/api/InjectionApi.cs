// Stand-in for StrangeIoC (strange.extensions.injector.api): the injection binder, its bindings,
// the injector and the scope of a binding (this context alone or every context).
using System;

namespace strange.extensions.injector.api
{
    public enum InjectionBindingScope
    {
        SINGLE_CONTEXT,
        CROSS_CONTEXT,
    }

    /// <summary>Thrown when an injection cannot be satisfied (missing binding, nothing to build).</summary>
    public class InjectionException : Exception
    {
        public InjectionException(string message) : base(message)
        {
        }

        public InjectionException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// One binding: one or more key types (Bind&lt;A&gt;().Bind&lt;B&gt;()), an optional name, and
    /// what it gives: a value, or an instance of the concrete type (new each time, or one singleton).
    /// </summary>
    public interface IInjectionBinding
    {
        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(Type key);
        IInjectionBinding To<T>();
        IInjectionBinding To(object o);
        IInjectionBinding ToValue(object o);
        IInjectionBinding ToSingleton();
        IInjectionBinding ToName(object name);
        IInjectionBinding CrossContext();

        object name { get; }
        bool isCrossContext { get; }
    }

    public interface IInjector
    {
        IInjectionBinder binder { get; set; }

        /// <summary>Fills the [Inject] members of target and runs its [PostConstruct] methods.</summary>
        object Inject(object target);

        object Inject(object target, bool attemptConstructorInjection);
    }

    public interface IInjectionBinder
    {
        IInjector injector { get; set; }

        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(Type key);

        object GetInstance(Type key);
        object GetInstance(Type key, object name);
        T GetInstance<T>();
        T GetInstance<T>(object name);

        void Unbind<T>();
        void Unbind<T>(object name);
        void Unbind(Type key, object name);
    }
}
