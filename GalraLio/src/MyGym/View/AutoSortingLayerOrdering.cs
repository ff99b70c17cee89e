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

        private static int nextBlockStart;
        [System.NonSerialized] private int blockStart = -1;
        [System.NonSerialized] private int blockLength;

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
                // Each object gets its own block of consecutive orders, taken after the blocks
                // already handed out, so blocks never overlap and stay small.
                if (blockStart < 0 || blockLength < orderedRenderers.Length)
                {
                    blockStart = nextBlockStart;
                    blockLength = orderedRenderers.Length;
                    nextBlockStart += blockLength;
                }

                for (var i = 0; i < orderedRenderers.Length; i++)
                {
                    var orderedRenderer = orderedRenderers[i];
                    orderedRenderer.sortingLayerID = sortinglLayer;
                    // Block start plus index; e.g. a block starting at 21 with 3 renderers gives
                    // 21, 22, 23.
                    orderedRenderer.sortingOrder = blockStart + i;
                }
            }
        }
    }
}
