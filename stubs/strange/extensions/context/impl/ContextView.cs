// Stand-in for StrangeIoC (strange.extensions.context.impl): the MonoBehaviour at the root of a
// context's objects. The game's root creates its context in Awake; when the root is destroyed the
// context is removed.
using strange.extensions.context.api;
using UnityEngine;

namespace strange.extensions.context.impl
{
    public class ContextView : MonoBehaviour
    {
        public IContext context { get; set; }

        protected virtual void OnDestroy()
        {
            if (context != null) context.OnRemove();
        }
    }
}
