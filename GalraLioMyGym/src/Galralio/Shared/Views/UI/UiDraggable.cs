/*
 * Pointer-driven dragging for UI objects, run as StartDrag, repeated MoveTo calls and FinishDrag.
 * StartDrag records the starting positions and returns the object-to-pointer offset, which MoveTo
 * adds back. Once the object has moved 2.5 local units, MoveTo decides a single time whether the
 * gesture is a drag, and FinishDrag then reports either a tap or the end of the drag. Events start
 * as empty delegates, so they are invoked without null checks.
 */
using System;
using DG.Tweening;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace GalraLio.Shared.Views.UI
{
	public abstract class UiDraggable : strange.extensions.mediation.impl.View, IUiDraggable
	{
		[SerializeField] [JetBrains.Annotations.EditorAssigned] private Transform draggingParent;

		private bool totalDeltaCheckDone = false;
		public bool IsDragging { get; private set; }
		public Color Color { get; set; }
	
		public event Action DragStarted = ()=>{};

		public event Action TouchDown = () => {};
		public event Action<bool> TouchUp = a => { };
	
		public event Action<IUiDragGoal> DragOver = a => {};
		public event Action Tapped = () => {};
		private Transform originalParent;
		public bool AnimateSelf { get; set; } = true;
		public bool CanBeDragged { get; set; } = true;

		public Func<UiDraggable, Vector3, bool> ShouldStartDragPredicate =
			(a, b) => true; // totalDelta, local coordinates
	
		private Vector3 startingPosition;
		private Vector3 globalStartingPosition;

		public void OnTouchDown()
		{
			TouchDown();
		}

		public void OnTouchUp()
		{
			TouchUp(IsDragging);
		}

		public virtual void FinishDrag(IUiDragGoal goal)
		{
			// A gesture refused in MoveTo has already raised DragOver, so it ends here without a
			// second event.
			if (!IsDragging && totalDeltaCheckDone)
				return;

			if (draggingParent != null && originalParent != null)
				transform.SetParent(originalParent);
			if (!totalDeltaCheckDone)
			{
				Tapped();
			}
			else
			{
				if(AnimateSelf || goal == null)
					AnimateToStart();
				IsDragging = false;
				DragOver(goal);
			}
		}

		public void AnimateToStart(bool fast = false)
		{
			// Returns if the Unity object has been destroyed.
			if (!this)
				return;
			if (fast)
			{
				transform.localPosition = startingPosition;
				// Fast mode jumps straight to the start and scales up from zero over 0.3 s.
				transform.DOScale(0, 0.3f).From();
			}
			else
				transform.DOLocalMove(startingPosition, 0.3f).SetEase(Ease.OutExpo);
		}

		public virtual Vector3 StartDrag(Vector3 point)
		{
			totalDeltaCheckDone = false;
			startingPosition = transform.localPosition;
			globalStartingPosition = transform.position;
			return transform.position - point;
		}

		public Canvas GetCanvas()
		{
			return GetComponentInParent<Canvas>();
		}

		public void MoveTo(Vector3 point, Vector3 offset, IUiDragGoal goal)
		{
			if(!IsDragging && totalDeltaCheckDone)
				return;
			var globalDelta = (point - globalStartingPosition + offset);
			var totalDeltaLocal = transform.InverseTransformVector(globalDelta);
			if (!totalDeltaCheckDone && totalDeltaLocal.magnitude >= 2.5f){
				totalDeltaCheckDone = true;
				// A refused gesture snaps back and raises DragOver. Because the check is done
				// while IsDragging is false, every later MoveTo is ignored until the next
				// StartDrag.
				if (!ShouldStartDragPredicate(this, totalDeltaLocal) || !CanBeDragged) {
					transform.localPosition = startingPosition;
					IsDragging = false;
					DragOver(goal);
					return;
				}

				IsDragging = true;
				if (draggingParent != null) {
					originalParent = transform.parent;
					// FinishDrag restores the original parent.
					transform.SetParent(draggingParent);
				}

				DragStarted();
			}
			transform.position = point + offset;
			OnMovingTo(point, goal);
		}

		protected abstract void OnMovingTo(Vector3 point, IUiDragGoal goal);

		public virtual void ClearSubs()
		{
			DragStarted = () => { };
			DragOver = a => { };
			Tapped = () => { };
		}

		protected void FireTapped()
		{
			Tapped?.Invoke();
		}
	}
}
