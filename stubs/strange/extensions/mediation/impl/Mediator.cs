// Stand-in for StrangeIoC (strange.extensions.mediation.impl): a component added next to a view by
// the mediation binder, injected (the view among its injections), then told OnRegister; OnRemove when
// the view goes away.
using UnityEngine;

namespace strange.extensions.mediation.impl
{
    public class Mediator : MonoBehaviour
    {
        /// <summary>The GameObject of the context's ContextView.</summary>
        public GameObject contextView { get; set; }

        /// <summary>Called before injection.</summary>
        public virtual void PreRegister()
        {
        }

        /// <summary>Called once the mediator is injected.</summary>
        public virtual void OnRegister()
        {
        }

        /// <summary>Called when its view is removed, before the mediator is destroyed.</summary>
        public virtual void OnRemove()
        {
        }
    }
}
