/*
 * Clickable marker for a block that can be expanded into. Initialize stores the block coordinates,
 * fills the preview root with a square and one arrow per unblocked side, and hooks the pointer
 * router so that a click raises ExpandRequested with those coordinates. ShowPreview toggles the
 * preview. Start keeps the collider disabled until the next frame.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using GalraLio.MyGym.Rooms;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    public class UnblockableCell : MonoBehaviour
    {
        [EditorAssigned, SerializeField]
        protected GameObject squarePrefab;

        [EditorAssigned, SerializeField]
        protected GameObject arrowPrefab;

        [EditorAssigned, SerializeField]
        protected GameObject previewRoot;

        public RoomCoordinates BlockCoords { get; private set; }

        public void ShowPreview(bool value)
        {
            previewRoot.gameObject.SetActive(value);
        }

        // Handling of block-click events throughly does not work in Awake or Start, that is why we have to postpone .
        [UsedImplicitly]
        public void Start()
        {
            var collider = GetComponent<Collider>();
            collider.enabled = false;
            this.ExecuteInNextFrame(() =>
            {
                collider.enabled = true;
            });
        }

        public void Initialize(RoomCoordinates coords, List<BlockSide> unblockedSiblings)
        {
            BlockCoords = coords;
            Instantiate(squarePrefab, previewRoot.transform, false);

            var eventRouter = GetComponent<View.EventHelpers.IPointerEventsRouter>();
            if (eventRouter != null)
            {
                // The lambda captures coords, so every click reports the coordinates passed here.
                // With no router on the object, clicks never raise the event.
                eventRouter.onPointerClick += (eventData) => ExpandRequested(coords);
            }

            foreach (var side in unblockedSiblings)
            {
                var arrow = Instantiate(arrowPrefab, previewRoot.transform, false);
                // Each arrow is rotated to face its side, giving one arrow per side in the list;
                // an empty list shows only the square.
                arrow.transform.localRotation = Rotation.FromSide(side);
            }
        }

        /// <summary>
        /// Starting with an empty handler lets the event be raised without a null check.
        /// </summary>
        public event Action<RoomCoordinates> ExpandRequested = a => { };
    }
}
