using UnityEngine;
using UnityToolbag;

namespace GalraLio.MyGym.View
{
    /// <summary>
    /// Gives listed renderers one sorting layer and consecutive orders in list order, reapplied
    /// every frame.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Auto Sorting Layer Ordering")]
    [ExecuteInEditMode]
    public class AutoSortingLayerOrdering : MonoBehaviour
    {
        [SortingLayer] public int sortinglLayer;
        public Renderer[] orderedRenderers;

        private void OnEnable()
        {
            SetOrdering();
        }

        private void LateUpdate()
        {
            SetOrdering();
        }

        private void SetOrdering()
        {
            if (orderedRenderers != null && orderedRenderers.Length > 0)
            {
                // Instance IDs can be negative, so the absolute value keeps orders positive and
                // each object gets its own block.
                var layerStartRange = Mathf.Abs(gameObject.GetInstanceID());

                for (var i = 0; i < orderedRenderers.Length; i++)
                {
                    var orderedRenderer = orderedRenderers[i];
                    orderedRenderer.sortingLayerID = sortinglLayer;
                    // Block start times list length plus index; e.g. ID 7 with 3 renderers gives
                    // 21, 22, 23. Large IDs can exceed the order's range.
                    orderedRenderer.sortingOrder = layerStartRange * orderedRenderers.Length + i;
                }
            }
        }
    }
}
