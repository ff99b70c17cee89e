/*
 * Stores a target pose with default transition times and moves a GameObject to it as a coroutine
 * using LeanTween. Override arguments replace the stored times. A time of zero snaps to the target
 * at once, and the coroutine ends only when every started tween has finished.
 */
using System.Collections;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors {
	public struct NavigationPoint {
		public Vector3 position;
		public Quaternion rotation;

		/// <summary>
		///  When you travel to this point, what transition time should be used for position and rotation, respectively?
		/// </summary>
		public float movementTransitionTime, rotationTransitionTime;

		public NavigationPoint(
			Vector3 position, Quaternion rotation,
			float movementTransitionTime = 0f, float rotationTransitionTime = 0f) {
			this.position = position;
			this.rotation = rotation;
			this.movementTransitionTime = movementTransitionTime;
			this.rotationTransitionTime = rotationTransitionTime;
		}

		public IEnumerator InterpolateTo(
			GameObject go, float? movementTransitionTimeOverride = null, float? rotationTransitionTimeOverride = null) {
				float mtt = movementTransitionTimeOverride ?? movementTransitionTime,
					rtt = rotationTransitionTimeOverride ?? rotationTransitionTime;
				var transform = go.transform;
				// Movement and rotation are checked separately, so an object already in place
				// starts no tween on that channel.
				bool doMove = (position - transform.position).sqrMagnitude > Mathf.Epsilon,
					doRotate = Quaternion.Angle(this.rotation, transform.rotation) > Mathf.Epsilon;
				int movementTweenId = 0;
				if (doMove && mtt > 0f) {
					movementTweenId = LeanTween.move(go, position, mtt).id;
				} else if (mtt == 0f) {
					transform.position = position;
				}

				int rotationTweenId = 0;
				if (doRotate && rtt > 0f) {
					// Copied into locals because a lambda inside a struct cannot capture this. The
					// start rotation is also fixed now. Example: rtt 0.5 tweens x from 0 to 1 over
					// half a second, rotating from the captured start to the target.
					var originalRotation = transform.rotation;
					var rotation = this.rotation;
					rotationTweenId = LeanTween.value(go, 0f, 1f, rtt).setOnUpdate((float x) => {
						transform.rotation = Quaternion.LerpUnclamped(originalRotation, rotation, x);
					}).id;
				} else if (rtt == 0f) {
					transform.rotation = this.rotation;
				}

				// Zero marks a channel with no tween. The coroutine yields only when a tween was
				// started, so pure snaps finish in the same frame.
				if (movementTweenId != 0 || rotationTweenId != 0) {
					yield return new WaitUntil(() =>
						(movementTweenId == 0 || !LeanTween.isTweening(movementTweenId)) &&
						(rotationTweenId == 0 || !LeanTween.isTweening(rotationTweenId))
					);
				}
			}
	}
}
