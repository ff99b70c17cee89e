/*
 * Stores a target position and rotation with separate transition times, and moves a GameObject
 * there as a coroutine. InterpolateTo uses the override times when they are given, then handles
 * position and rotation separately. For each, it starts a LeanTween, snaps at once when the time
 * is zero, or leaves the value alone. It then yields until every tween it started has finished.
 */
using System.Collections;
using UnityEngine;


namespace GalraLio.MyGym.View.Actors
{
	public struct NavigationPoint
	{
		public Vector3		position;
		public Quaternion	rotation;

		public float	movementTransitionTime;
		public float	rotationTransitionTime;


		public NavigationPoint(Vector3 position, Quaternion rotation)
		{
			this.position				= position;
			this.rotation				= rotation;

			// Both times start at zero, so InterpolateTo snaps instantly unless the caller passes
			// overrides.
			this.movementTransitionTime	= 0.0f;
			this.rotationTransitionTime	= 0.0f;
		}

		public NavigationPoint(Vector3 position, Quaternion rotation, float movementTransitionTime, float rotationTransitionTime)
		{
			this.position				= position;
			this.rotation				= rotation;

			this.movementTransitionTime	= movementTransitionTime;
			this.rotationTransitionTime	= rotationTransitionTime;
		}


		public IEnumerator InterpolateTo(GameObject go, float? movementTransitionTimeOverride = null, float? rotationTransitionTimeOverride = null)
		{
			float mtt = movementTransitionTimeOverride == null ? movementTransitionTime : movementTransitionTimeOverride.Value;
			float rtt = rotationTransitionTimeOverride == null ? rotationTransitionTime : rotationTransitionTimeOverride.Value;

			Transform	transform		= go.transform;

			bool		doMove			= (position - transform.position).sqrMagnitude > Mathf.Epsilon;
			bool		doRotate		= Quaternion.Angle(rotation, transform.rotation) > Mathf.Epsilon;

			int			movementTweenId	= 0;

			// With a positive time and no distance to cover, or with a negative time, the position
			// is left untouched; a time of zero snaps even when already in place.
			if (doMove && mtt > 0.0f) {
				movementTweenId = LeanTween.move(go, position, mtt).id;
			}
			else if (mtt == 0.0f) {
				transform.position = position;
			}

			int				rotationTweenId	= 0;

			// Rotation follows the same three cases as movement: tween, snap at zero, or leave it
			// alone.
			if (doRotate && rtt > 0.0f)
			{
				Quaternion	originalRotation = transform.rotation;
				Quaternion	newRotation		 = rotation;

				// Tweens a factor from 0 to 1 and blends from the rotation captured at this
				// moment, so later changes to the transform during the tween are overwritten.
				rotationTweenId = LeanTween.value(
					go,
					0.0f, 1.0f,
					rtt)
					.setOnUpdate(x => transform.rotation = Quaternion.LerpUnclamped(originalRotation, newRotation, x))
					.id;
			}
			else if (rtt == 0.0f)
			{
				transform.rotation = rotation;
			}

			// A tween id of zero is used here to mean that no tween was started, so the wait is
			// skipped when both values snapped or stayed put.
			if (movementTweenId != 0 || rotationTweenId != 0) {
				yield return new WaitUntil(() => (movementTweenId == 0 || !LeanTween.isTweening(movementTweenId)) && (rotationTweenId == 0 || !LeanTween.isTweening(rotationTweenId)));
			}
		}
	}
}
