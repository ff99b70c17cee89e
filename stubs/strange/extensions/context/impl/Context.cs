// Stand-in for StrangeIoC (strange.extensions.context.impl): the base context. The first context
// made (while no live one exists) is Context.firstContext, to which views without a context of their
// own register. Start runs instantiateCoreComponents, mapBindings, postBindings, then Launch unless
// the flags say MANUAL_LAUNCH; the constructor runs Start unless they say MANUAL_MAPPING.
using strange.extensions.context.api;

namespace strange.extensions.context.impl
{
    public class Context : IContext
    {
        public static IContext firstContext;

        protected bool autoStartup;

        public Context(object view, ContextStartupFlags flags)
        {
            var first = firstContext?.GetContextView();
            if (firstContext == null || first == null || (first is UnityEngine.Object u && !u)) firstContext = this;
            contextView = view;
            addCoreComponents();
            autoStartup = (flags & ContextStartupFlags.MANUAL_LAUNCH) != ContextStartupFlags.MANUAL_LAUNCH;
            if ((flags & ContextStartupFlags.MANUAL_MAPPING) != ContextStartupFlags.MANUAL_MAPPING) Start();
        }

        public Context(object view) : this(view, ContextStartupFlags.AUTOMATIC)
        {
        }

        /// <summary>The ContextView component this context belongs to.</summary>
        public object contextView { get; set; }

        public virtual IContext Start()
        {
            instantiateCoreComponents();
            mapBindings();
            postBindings();
            if (autoStartup) Launch();
            return this;
        }

        public virtual void Launch()
        {
        }

        /// <summary>Creates the binders (runs in the constructor).</summary>
        protected virtual void addCoreComponents()
        {
        }

        /// <summary>Fetches the binders into the context's fields (first step of Start).</summary>
        protected virtual void instantiateCoreComponents()
        {
        }

        /// <summary>The game's bindings (overridden by the game's context).</summary>
        protected virtual void mapBindings()
        {
        }

        protected virtual void postBindings()
        {
        }

        public virtual object GetContextView()
        {
            return contextView;
        }

        public virtual void AddView(object view)
        {
        }

        public virtual void RemoveView(object view)
        {
        }

        public virtual void OnRemove()
        {
            if (firstContext == this) firstContext = null;
        }
    }
}
