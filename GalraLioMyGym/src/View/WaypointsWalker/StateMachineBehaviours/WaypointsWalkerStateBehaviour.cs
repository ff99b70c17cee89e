/*
 * Drives a WaypointsWalker from an animator state: while the state is active, each update moves
 * and rotates the walker's transform toward its target waypoint, at the speed of the
 * MovementSpeeds entry whose name matches speedsTag. On arrival it asks the walker for the next
 * target and may raise a bool parameter, and a float parameter follows the effective move speed so
 * the animation rate matches. Entering only takes effect once both the walker component and a
 * matching speeds entry are found; until then updates do nothing.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.WaypointsWalker.StateMachineBehaviours
{
    public class WaypointsWalkerStateBehaviour : StateMachineBehaviour
    {
		public string  speedsTag = string.Empty;

        public string  atWaypointParameter = string.Empty;
        public string  speedMultiplierParameter = string.Empty;

        /// <summary>
        /// A hash stays 0 when its parameter name is empty, and every use checks for 0 so unset
        /// parameters are skipped.
        /// </summary>
        int atWaypointParamId = 0;
        int speedMultiplierParamId = 0;

        WaypointsWalker waypointsWalker = null;
        MovementSpeeds  movementSpeeds = null;
        /// <summary>
        /// Last value sent to the speed parameter, so SetFloat runs only when it changes; cleared
        /// on exit so the next entry sends it again.
        /// </summary>
        float cachedAnimSpeedMultiplier = 0f;

        /// <summary>
        /// Set only after the walker and a matching speeds entry are found; it gates updates and
        /// exit handling and stops a repeated enter from setting things up twice.
        /// </summary>
        bool entered = false;

        void OnEnable()
        {
			if (atWaypointParameter.Length > 0 && atWaypointParamId == 0)
				atWaypointParamId = Animator.StringToHash(atWaypointParameter);

			if (speedMultiplierParameter.Length > 0 && speedMultiplierParamId == 0)
				speedMultiplierParamId = Animator.StringToHash(speedMultiplierParameter);
        }

        override public void OnStateEnter(
			Animator animator,
			AnimatorStateInfo stateInfo,
			int layerIndex)
		{
            if (entered) return;

            if (waypointsWalker == null) waypointsWalker = animator.gameObject.GetComponent<WaypointsWalker>();
            if (waypointsWalker != null)
			{
			    if (movementSpeeds == null) movementSpeeds = GetMovementSpeeds();
                if (movementSpeeds != null)
                {
                    // A factor of 0 gives the start-of-segment multiplier in Interpolate mode,
                    // i.e. the previous waypoint's value.
                    if (speedMultiplierParamId != 0) UpdateSpeedMultiplierParam(animator, GetMovementSpeedMultiplier(0));
                    entered = true;
                }
            }

            if (atWaypointParamId != 0) animator.SetBool(atWaypointParamId, false);
        }

        override public void OnStateExit(
			Animator animator,
			AnimatorStateInfo stateInfo,
			int layerIndex)
		{
            if (!entered) return;
            if (atWaypointParamId != 0) animator.SetBool(atWaypointParamId, false);
            entered = false;
            cachedAnimSpeedMultiplier = 0f;
        }

        override public void OnStateUpdate(
			Animator animator,
			AnimatorStateInfo stateInfo,
			int layerIndex)
		{
            if (!entered)
            {
                return;
            }
            Waypoint targetWaypoint = this.waypointsWalker.targetWaypoint;
            Waypoint previousWaypoint = this.waypointsWalker.previousWaypoint;

            if (targetWaypoint != null && previousWaypoint != null)
            {
                var moveDelta = GalraLio.Time.deltaTime;

                switch (targetWaypoint.movementSwitchMode)
                {
                    case Waypoint.MovementSwitchMode.Jump:
                        moveDelta *= movementSpeeds.moveSpeed * targetWaypoint.movementSpeedMultiplier;
                        break;
                    case Waypoint.MovementSwitchMode.Interpolate:

                        // In Interpolate mode the multiplier is blended by progress along the
                        // segment: waypoints 10 apart with the walker 4 from the previous one give
                        // factor 0.4, 40% of the way from the previous to the target multiplier; a
                        // zero-length segment uses 1.
                        float waypointsDist = (previousWaypoint.position - targetWaypoint.position).magnitude;
                        float moveMult = waypointsDist > Mathf.Epsilon ?
                            GetMovementSpeedMultiplier((waypointsWalker.transform.position - previousWaypoint.position).magnitude / waypointsDist) :
							1f;

						if (speedMultiplierParamId != 0) UpdateSpeedMultiplierParam(animator, moveMult);

						moveDelta *= movementSpeeds.moveSpeed * moveMult;
							
                        break;
                }
 
                // MoveTowards does not pass the target, so the walker lands exactly on it.
                var newPosition = Vector3.MoveTowards(this.waypointsWalker.transform.position, 
					targetWaypoint.position,
                    moveDelta);
				// Measured from the position before this frame's move, so reaching the target is
				// noticed on the frame after landing on it.
				var deltaPos = Vector3.Distance(this.waypointsWalker.transform.position, targetWaypoint.position);
				if (deltaPos > Mathf.Epsilon)
				{
					this.waypointsWalker.transform.position = newPosition;
					var rotDelta = targetWaypoint.rotationSpeed * GalraLio.Time.deltaTime;
					this.waypointsWalker.transform.rotation = Quaternion.RotateTowards(
						this.waypointsWalker.transform.rotation,
						targetWaypoint.rotation,
						rotDelta
					);

					// The at-waypoint flag is cleared only once the walker is at least
					// waypointProximityDistance away from the waypoint it just left.
					if (atWaypointParamId != 0 && animator.GetBool(atWaypointParamId))
					{
						var distToPrevWp = Vector3.Distance(newPosition, previousWaypoint.position);
						if (distToPrevWp >= this.waypointsWalker.waypointProximityDistance)
						{
							animator.SetBool(atWaypointParamId, false);
						}
					}
				}
				else
				{
                    // Only waypoints marked to signal raise the flag; after switching targets, the
                    // speed parameter is reset to the new segment's start value.
                    if (targetWaypoint.atWaypointSignal && atWaypointParamId != 0) animator.SetBool(atWaypointParamId, true);
                    this.waypointsWalker.SetNextTargetWaypoint();
                    if (speedMultiplierParamId != 0) UpdateSpeedMultiplierParam(animator, GetMovementSpeedMultiplier(0));
				}
            }
        }

		MovementSpeeds GetMovementSpeeds() {
			if (speedsTag.Length > 0) {
				// Linear search by name; the first matching entry wins.
				for (int i = 0; i < waypointsWalker.movementSpeeds.Length; ++i) {
					var ms = waypointsWalker.movementSpeeds[i];
					if (speedsTag == ms.name) return ms;
				}
			}
			return null;
		}

		float GetAnimationSpeedMultiplier(MovementSpeeds ms) {
			if (waypointsWalker != null && ms != null) {
				var targetWaypoint = this.waypointsWalker.targetWaypoint;
				if (targetWaypoint != null) {
                    return ms.animMultiplier * ms.moveSpeed;
				}
			}
			return 0f;
		}

		float GetMovementSpeedMultiplier(float factor) {
			var targetWaypoint = waypointsWalker.targetWaypoint;
			if (targetWaypoint != null)
			{
				switch (targetWaypoint.movementSwitchMode)
				{
					case Waypoint.MovementSwitchMode.Jump:
						return targetWaypoint.movementSpeedMultiplier;
					case Waypoint.MovementSwitchMode.Interpolate:
						var prevWaypoint = waypointsWalker.previousWaypoint;
						if (prevWaypoint != null)
						{
							return Mathf.Lerp(
								prevWaypoint.movementSpeedMultiplier,
								targetWaypoint.movementSpeedMultiplier,
								factor);
						}
						return targetWaypoint.movementSpeedMultiplier;
				}
			}
			return 0f;
		}

		void UpdateSpeedMultiplierParam(Animator animator, float movementSpeedMultiplier) {
			// For example, moveSpeed 2, animMultiplier 0.5 and a waypoint multiplier of 1.5 give
			// 1.5.
			var animMultiplier = movementSpeeds.moveSpeed * movementSpeeds.animMultiplier * movementSpeedMultiplier;
			// Values at or below epsilon are never sent, so a zero multiplier (no target waypoint)
			// leaves the last sent value in place.
			if (cachedAnimSpeedMultiplier != animMultiplier && animMultiplier > Mathf.Epsilon) {
				animator.SetFloat(speedMultiplierParamId, animMultiplier);
				cachedAnimSpeedMultiplier = animMultiplier;
			}
		}

    }
}
