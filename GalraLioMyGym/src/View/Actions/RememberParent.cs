/*
 * Keeps a parent transform at runtime so the object can later be put back under it. The first
 * parent change in play mode that leaves it with a parent is recorded automatically.
 * RememberCurrentParent overwrites the record explicitly, and ResetParent reparents only when a
 * parent was recorded.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Actions/Remember Parent")]
    public class RememberParent : MonoBehaviour
    {
        private Transform originalParent;

        private void OnTransformParentChanged()
        {
            // Only the first reparent under a non-null parent is kept, and later moves do not
            // overwrite it. A starting parent is not recorded, because this callback only runs on
            // a change.
            if (Application.isPlaying && originalParent == null && transform.parent != null)
            {
                originalParent = transform.parent;
            }
        }

        public void RememberCurrentParent()
        {
            // This can store null when the object has no parent, and ResetParent then does
            // nothing.
            if (Application.isPlaying)
                originalParent = transform.parent;
        }

        /// <summary>
        /// With the default false, the object keeps its local position, rotation and scale under
        /// the restored parent.
        /// </summary>
        public void ResetParent(bool worldPositionStays = false)
        {
            if (Application.isPlaying && originalParent != null)
                transform.SetParent(originalParent, worldPositionStays);
        }
    }
}
