/*
 * Options holder that binds to a TypedDraggable and passes its touch and drag events on. Setting
 * Draggable subscribes the handlers on the new draggable and removes them from the old one. Most
 * handlers are empty virtuals that the generic subclass overrides to raise typed events carrying
 * Thing, while TouchDown is raised by the base itself. The other properties hold display state
 * such as a sprite loader, a colour, and ownership and newness flags.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.Shared.Views.UI
{
    public class TypedDraggableOptions<T> : TypedDraggableOptions
    {
        public T Thing { get; set; }

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action<T> Tapped = a => { };
        public event Action<T> TouchUp = a => { };
        public event Action<IUiDragGoal, T, Vector3> Dragging = (a, b, c) => { };
        public event Action<T, IUiDragGoal> DragOver = (a, b) => { };
        public event Action<T> DragStarted = a => { };

        protected override void UiDraggableOnTapped()
        {
            base.UiDraggableOnTapped();
            Tapped(Thing);
        }

        /// <summary>
        /// TouchUp is raised only when the release ends a drag. A plain release raises nothing
        /// here, and taps arrive through Tapped instead.
        /// </summary>
        protected override void UiDraggableOnTouchUp(bool isDragging)
        {
            if (isDragging)
            {
                TouchUp(Thing);
            }
        }

        protected override void UiDraggableOnDragging(IUiDragGoal uiDragGoal, Vector3 point)
        {
            // The goal comes first in the callback here, but DragOver puts Thing first.
            Dragging(uiDragGoal, Thing, point);
        }

        protected override void UiDraggableOnDragOver(IUiDragGoal uiDragGoal)
        {
            DragOver(Thing, uiDragGoal);
        }

        protected override void UiDraggableOnDragStarted()
        {
            DragStarted(Thing);
        }
    }

    public class TypedDraggableOptions
    {
        private TypedDraggable draggable;
        public bool AnimateSelf { get; set; }
        public Func<Task<Sprite>> Sprite { get; set; }
        public bool IsOwned { get; set; }
        public bool CanBeDraggged { get; set; } = true;
        public bool IsNew { get; set; }
        public Color Color { get; set; } = Color.white;
        public bool Enabled { get; set; } = true;

        public Action OnItemSeen { get; set; }

        /// <summary>
        /// The old draggable is unsubscribed before the new one is subscribed, so handlers do not
        /// pile up or stay on the old object. Assigning the same instance again leaves exactly one
        /// subscription, and assigning null only detaches.
        /// </summary>
        public TypedDraggable Draggable
        {
            get { return draggable; }
            set
            {
                UnSub(draggable);
                draggable = value;
                Sub(value);
            }
        }

        public event Action TouchDown = () => { };

        private void Sub(TypedDraggable uiDraggable)
        {
            // Returning early here is what lets the setter accept a missing draggable, old or new.
            if (!uiDraggable)
            {
                return;
            }

            uiDraggable.TouchDown += UiDraggableOnTouchDown;
            uiDraggable.TouchUp += UiDraggableOnTouchUp;
            uiDraggable.DragOver += UiDraggableOnDragOver;
            uiDraggable.DragStarted += UiDraggableOnDragStarted;
            uiDraggable.Dragging += UiDraggableOnDragging;
            uiDraggable.Tapped += UiDraggableOnTapped;
        }

        protected virtual void UiDraggableOnTouchUp(bool value) { }

        private void UiDraggableOnTouchDown()
        {
            TouchDown();
        }

        protected virtual void UiDraggableOnTapped() { }

        private void UnSub(TypedDraggable uiDraggable)
        {
            if (!uiDraggable)
            {
                return;
            }

            uiDraggable.TouchDown -= UiDraggableOnTouchDown;
            uiDraggable.TouchUp -= UiDraggableOnTouchUp;
            uiDraggable.DragOver -= UiDraggableOnDragOver;
            uiDraggable.DragStarted -= UiDraggableOnDragStarted;
            uiDraggable.Dragging -= UiDraggableOnDragging;
            uiDraggable.Tapped -= UiDraggableOnTapped;
        }

        protected virtual void UiDraggableOnDragging(IUiDragGoal uiDragGoal, Vector3 point) { }

        protected virtual void UiDraggableOnDragStarted() { }

        protected virtual void UiDraggableOnDragOver(IUiDragGoal uiDragGoal) { }


        /// <summary>
        /// Draggable must already be set, because this calls it directly.
        /// </summary>
        public void AnimateToStart(bool fast)
        {
            Draggable.AnimateToStart(fast);
        }
    }
}
