/*
 * Builds the preview of one grid block that can be unblocked. Initialize records the block index,
 * puts one square and one rotated arrow per listed side under previewRoot, and wires pointer
 * clicks to raise ExpandRequested with that index. ShowPreview turns the whole preview on or off.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using GalraLio.MyGym.View.EventHelpers;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    using Logic.Rooms.BlockGridRoom;
    public class UnblockableCell : strange.extensions.mediation.impl.View
    {
        [SerializeField, EditorAssigned] protected GameObject squarePrefab;
        [SerializeField, EditorAssigned] protected GameObject arrowPrefab;
        [SerializeField, EditorAssigned] protected GameObject previewRoot;

        public int BlockIndex { get; private set; }
        /// <summary>
        /// Starts with a no-op handler, so it can be invoked without a null check even when nobody
        /// has subscribed.
        /// </summary>
        private event Action<int> expandRequested = idx => { };
        /// <summary>
        /// Outside code can subscribe and unsubscribe here, but only this class raises the event.
        /// </summary>
        public event Action<int> ExpandRequested { add { expandRequested += value; }  remove { expandRequested -= value; } }

        public void ShowPreview(bool value)
        {
            previewRoot.gameObject.SetActive(value);
        }

        public void Initialize(int blockIdx, List<BlockSide> unblockedSiblings)
        {
            BlockIndex = blockIdx;

            Instantiate(squarePrefab, previewRoot.transform, false);
            // The router is optional; without one on this object, clicks never raise
            // ExpandRequested.
            IPointerEventsRouter pointerEventsRouter = GetComponent<IPointerEventsRouter>();
            if (pointerEventsRouter != null)
                pointerEventsRouter.onPointerClick += data => expandRequested(blockIdx);

            foreach (var side in unblockedSiblings)
            {
                // Each arrow is turned by Rotation.FromSide for its side; an empty list leaves
                // only the square.
                var go = Instantiate(arrowPrefab, previewRoot.transform, false);
                go.transform.localRotation = Rotation.FromSide(side);
            }
        }
    }
}
