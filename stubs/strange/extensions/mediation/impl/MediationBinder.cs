// Stand-in for StrangeIoC (strange.extensions.mediation.impl): Bind<SomeView>().To<SomeMediator>().
// A view handed over by the context is injected, and so are the views below it (active or not) that
// have not registered yet; each view bound here (by its type or a base type) gets its mediators added
// as components, injected with the view bound by its bound type, and registered. RemoveView removes
// and destroys them.
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using UnityEngine;

namespace strange.extensions.mediation.impl
{
    public class MediationBinder : IMediationBinder
    {
        private readonly Dictionary<Type, MediationBinding> bindings = new Dictionary<Type, MediationBinding>();
        private readonly Dictionary<object, List<Mediator>> mediators = new Dictionary<object, List<Mediator>>();

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        /// <summary>The GameObject of the context's ContextView, given to every mediator.</summary>
        public GameObject contextView { get; set; }

        public IMediationBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public IMediationBinding Bind(Type viewType)
        {
            MediationBinding binding;
            if (!bindings.TryGetValue(viewType, out binding))
            {
                binding = new MediationBinding();
                bindings[viewType] = binding;
            }
            return binding;
        }

        public void AddView(object view)
        {
            var component = view as Component;
            if (component != null)
            {
                var below = component.GetComponentsInChildren<IView>(true);
                for (int i = below.Length - 1; i >= 0; i--)
                {
                    var child = below[i];
                    if (ReferenceEquals(child, view) || child.registeredWithContext || !child.autoRegisterWithContext) continue;
                    child.registeredWithContext = true;
                    Register(child);
                }
            }
            Register(view);
        }

        private void Register(object view)
        {
            injectionBinder.injector.Inject(view, false);
            var component = view as Component;
            if (component == null) return;
            for (var t = view.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                MediationBinding binding;
                if (!bindings.TryGetValue(t, out binding)) continue;
                foreach (var mediatorType in binding.mediators)
                {
                    var mediator = (Mediator)component.gameObject.AddComponent(mediatorType);
                    mediator.contextView = contextView;
                    mediator.PreRegister();
                    var viewBinding = (InjectionBinding)injectionBinder.Bind(t).ToValue(view);
                    viewBinding.valueNeedsInjection = false;
                    try
                    {
                        injectionBinder.injector.Inject(mediator, false);
                    }
                    finally
                    {
                        viewBinding.owner.Remove(viewBinding);
                    }
                    List<Mediator> list;
                    if (!mediators.TryGetValue(view, out list)) mediators[view] = list = new List<Mediator>();
                    list.Add(mediator);
                    mediator.OnRegister();
                }
            }
        }

        public void RemoveView(object view)
        {
            List<Mediator> list;
            if (!mediators.TryGetValue(view, out list)) return;
            mediators.Remove(view);
            foreach (var mediator in list)
            {
                if (mediator == null) continue;
                mediator.OnRemove();
                UnityEngine.Object.Destroy(mediator);
            }
        }

        private sealed class MediationBinding : IMediationBinding
        {
            internal readonly List<Type> mediators = new List<Type>();

            public IMediationBinding To<T>()
            {
                return To(typeof(T));
            }

            public IMediationBinding To(Type mediatorType)
            {
                if (!typeof(Mediator).IsAssignableFrom(mediatorType))
                    throw new ArgumentException(mediatorType + " is not a Mediator.");
                mediators.Add(mediatorType);
                return this;
            }
        }
    }
}
