// Stand-in for StrangeIoC (strange.extensions.context.impl): a context with an injection binder. The
// first context also makes the cross-context binder; every later context shares it, so a binding
// marked CrossContext() in any context is seen by all (after their own bindings).
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.context.api;

namespace strange.extensions.context.impl
{
    public class CrossContext : Context
    {
        public CrossContext(object view, ContextStartupFlags flags) : base(view, flags)
        {
        }

        public IInjectionBinder injectionBinder { get; set; }

        /// <summary>The binder shared by all contexts, holding the CrossContext() bindings.</summary>
        public IInjectionBinder crossContextBinder { get; set; }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            var first = firstContext as CrossContext;
            crossContextBinder = first != null && first != this && first.crossContextBinder != null
                ? first.crossContextBinder
                : new InjectionBinder();
            injectionBinder = new InjectionBinder { CrossContextBinder = crossContextBinder };
        }
    }
}
