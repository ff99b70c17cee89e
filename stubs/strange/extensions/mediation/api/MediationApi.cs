// Stand-in for StrangeIoC (strange.extensions.mediation.api): views registered with a context, and
// the binder that injects them and gives them their mediators.
using System;

namespace strange.extensions.mediation.api
{
    public interface IView
    {
        /// <summary>False to let a view live without any context.</summary>
        bool requiresContext { get; set; }

        /// <summary>Set once the view has been handed to a context.</summary>
        bool registeredWithContext { get; set; }

        /// <summary>True when the view registers itself from Awake/Start.</summary>
        bool autoRegisterWithContext { get; }
    }

    public interface IMediationBinding
    {
        IMediationBinding To<T>();
        IMediationBinding To(Type mediatorType);
    }

    public interface IMediationBinder
    {
        IMediationBinding Bind<T>();
        IMediationBinding Bind(Type viewType);

        /// <summary>Injects the view (and the not yet registered views below it) and adds its mediators.</summary>
        void AddView(object view);

        /// <summary>Removes the view's mediators.</summary>
        void RemoveView(object view);
    }
}
