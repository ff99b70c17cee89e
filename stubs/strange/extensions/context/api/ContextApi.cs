// Stand-in for StrangeIoC (strange.extensions.context.api): a context (the bindings of one scene
// root) and the flags that say how much of its start-up runs by itself.
using System;

namespace strange.extensions.context.api
{
    /// <summary>
    /// AUTOMATIC: the constructor runs Start (bindings) and Launch. MANUAL_MAPPING: the owner calls
    /// Start itself. MANUAL_LAUNCH: Start does not call Launch.
    /// </summary>
    [Flags]
    public enum ContextStartupFlags
    {
        AUTOMATIC = 0,
        MANUAL_MAPPING = 1,
        MANUAL_LAUNCH = 2,
    }

    public interface IContext
    {
        /// <summary>Builds the core binders, maps the bindings, then launches (unless MANUAL_LAUNCH).</summary>
        IContext Start();
        void Launch();

        /// <summary>The ContextView this context belongs to.</summary>
        object GetContextView();

        /// <summary>Registers a view: it is injected (now, or once the bindings are mapped).</summary>
        void AddView(object view);
        void RemoveView(object view);

        /// <summary>Called when the context view goes away.</summary>
        void OnRemove();
    }
}
