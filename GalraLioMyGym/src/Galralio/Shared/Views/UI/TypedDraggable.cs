/*
 * Concrete base for list draggables: it reports each pointer move through the Dragging event and
 * offers empty Init and Disable hooks for subclasses to override.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.Shared.Views.UI
{
    public class TypedDraggable : UiDraggable
    {
        public Material DisabledMaterial { get; set; }

        [PublicAPI]
        public virtual void Disable(Material material)
        {
        }
        
        public event Action<IUiDragGoal, Vector3> Dragging;

        protected override void OnMovingTo(Vector3 point, IUiDragGoal goal)
        {
            Dragging?.Invoke(goal, point);
        }

        public override void ClearSubs()
        {
            base.ClearSubs();
            // Also removes the Dragging handlers along with the base events.
            Dragging = null;
        }

        public virtual void Init(TypedDraggableOptions options)
        {
        }
    }
}
