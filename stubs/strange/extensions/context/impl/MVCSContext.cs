// Stand-in for StrangeIoC (strange.extensions.context.impl): the context the game derives from. It
// makes the injection binder, a signal command binder, the mediation binder and the implicit binder
// (IInjectionBinder and ICommandBinder are themselves injectable). Views that register before the
// bindings are mapped wait; after mapBindings the context view (and the views below it, active or
// not) and the waiting views are injected.
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.implicitBind;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace strange.extensions.context.impl
{
    public class MVCSContext : CrossContext
    {
        private readonly List<object> waitingViews = new List<object>();
        private bool mapped;

        public MVCSContext(MonoBehaviour view, ContextStartupFlags flags) : base(view, flags)
        {
        }

        public ICommandBinder commandBinder { get; set; }

        public IMediationBinder mediationBinder { get; set; }

        public IImplicitBinder implicitBinder { get; set; }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            var value = (InjectionBinding)injectionBinder.Bind<IInjectionBinder>().ToValue(injectionBinder);
            value.valueNeedsInjection = false;
            injectionBinder.Bind<ICommandBinder>().To<CommandBinder>().ToSingleton();
            injectionBinder.Bind<IMediationBinder>().To<MediationBinder>().ToSingleton();
            injectionBinder.Bind<IImplicitBinder>().To<ImplicitBinder>().ToSingleton();
        }

        protected override void instantiateCoreComponents()
        {
            base.instantiateCoreComponents();
            commandBinder = injectionBinder.GetInstance<ICommandBinder>();
            mediationBinder = injectionBinder.GetInstance<IMediationBinder>();
            implicitBinder = injectionBinder.GetInstance<IImplicitBinder>();
            var mb = mediationBinder as MediationBinder;
            var view = contextView as Component;
            if (mb != null && view != null) mb.contextView = view.gameObject;
        }

        protected override void postBindings()
        {
            base.postBindings();
            mapped = true;
            if (contextView != null) mediationBinder.AddView(contextView);
            var waiting = waitingViews.ToArray();
            waitingViews.Clear();
            foreach (var view in waiting) mediationBinder.AddView(view);
        }

        public override void AddView(object view)
        {
            if (mapped) mediationBinder.AddView(view);
            else if (!waitingViews.Contains(view)) waitingViews.Add(view);
        }

        public override void RemoveView(object view)
        {
            waitingViews.Remove(view);
            if (mapped) mediationBinder.RemoveView(view);
        }
    }
}
