// Stand-in for StrangeIoC (strange.extensions.mediation.impl): a MonoBehaviour that registers itself
// with a context in Awake (or, failing that, in Start), so that its [Inject] members are filled. The
// context is the one of the nearest ContextView among its parents; in Start, when none is found,
// Context.firstContext. OnDestroy unregisters it.
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.mediation.api;
using UnityEngine;

namespace strange.extensions.mediation.impl
{
    public class View : MonoBehaviour, IView
    {
        public bool requiresContext { get; set; } = true;

        public bool registeredWithContext { get; set; }

        public virtual bool autoRegisterWithContext
        {
            get { return true; }
        }

        protected virtual void Awake()
        {
            if (autoRegisterWithContext && !registeredWithContext) bubbleToContext(false);
        }

        protected virtual void Start()
        {
            if (autoRegisterWithContext && !registeredWithContext) bubbleToContext(true);
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
            if (!registeredWithContext) return;
            var context = findContext(true);
            if (context != null) context.RemoveView(this);
        }

        /// <summary>Registers with the context found for this view; finalTry also accepts the first context.</summary>
        protected virtual void bubbleToContext(bool finalTry)
        {
            var context = findContext(finalTry);
            if (context != null)
            {
                registeredWithContext = true;
                context.AddView(this);
            }
            else if (finalTry && requiresContext)
            {
                Debug.LogError("View " + GetType().FullName + " on '" + name + "' found no context to register with, so it is not injected.");
            }
        }

        private IContext findContext(bool useFirstContext)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var contextView = t.GetComponent<ContextView>();
                if (contextView != null && contextView.context != null) return contextView.context;
            }
            return useFirstContext ? Context.firstContext : null;
        }
    }
}
