/*
 * Moves the object carrying a WaypointsWalker toward that walker's target waypoint while this
 * animator state is active. It also feeds two optional animator parameters: a bool raised at
 * flagged waypoints and a float speed multiplier. On enter it finds the walker on the animator's
 * object and the MovementSpeeds entry named by speedsTag; without both, every update does nothing.
 * Each update steps position and rotation toward the target and, on arrival, asks the walker for
 * the next target. Parameter names are hashed in OnEnable, and a hash of 0 marks a parameter as
 * unused.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.WaypointsWalker.StateMachineBehaviours {
    public class WaypointsWalkerStateBehaviour : StateMachineBehaviour {
        #region Internal Properties

        private WaypointsWalker waypointsWalker;

        private MovementSpeeds movementSpeeds;

        private float cachedAnimSpeedMultiplier;

        private bool entered;

        private int atWaypointParamId;

        private int speedMultiplierParamId;

        #endregion

        #region Fields and Properties

        /// <summary>
        /// Must equal the name of one entry in the walker's movementSpeeds. An empty tag matches
        /// nothing, so the state never becomes entered.
        /// </summary>
        public string speedsTag = string.Empty;

        public string atWaypointParameter = string.Empty;

        public string speedMultiplierParameter = string.Empty;

        #endregion

        #region private api

        private void OnEnable() {
            // Hashing happens only while the id is still 0, and a nonzero id then serves as the
            // "parameter in use" check everywhere else.
            if(atWaypointParameter.Length > 0 && atWaypointParamId == 0)
                atWaypointParamId = Animator.StringToHash(atWaypointParameter);

            if(speedMultiplierParameter.Length > 0 && speedMultiplierParamId == 0)
                speedMultiplierParamId = Animator.StringToHash(speedMultiplierParameter);
        }

        #endregion

        #region MonoBehaviour implementation

        // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            // Setup runs once per enter/exit pair; a second enter while already entered is
            // ignored.
            if(entered)
                return;

            // Looking for WaypointsWalker
            if(waypointsWalker == null)
                waypointsWalker = animator.gameObject.GetComponent<WaypointsWalker>();

            if(waypointsWalker != null) {
                // Found
                // Looking for MovementSpeeds
                if(movementSpeeds == null)
                    movementSpeeds = GetMovementSpeeds();

                // entered stays false unless a walker and a speed set matching speedsTag are
                // found, so updates do nothing without them.
                if(movementSpeeds != null) {
                    // Found
                    if(speedMultiplierParamId != 0)
                        UpdateSpeedMultiplierParam(animator, GetMovementSpeedMultiplier(0f));

                    entered = true;
                }
            }

            // Init atWaypointParamId parameter
            if(atWaypointParamId != 0)
                animator.SetBool(atWaypointParamId, false);
        }

        // OnStateExit is called before OnStateExit is called on any state inside this state machine
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            if(!entered)
                return;

            if(atWaypointParamId != 0)
                animator.SetBool(atWaypointParamId, false);

            entered = false;
            // Clearing the cache makes the next enter send the speed multiplier again, even if it
            // equals the last value sent.
            cachedAnimSpeedMultiplier = 0f;
        }

        // OnStateUpdate is called before OnStateUpdate is called on any state inside this state machine
        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            if(!entered)
                return;

            // These are read through the walker's getters, so during a fix-up they are the
            // temporary fix-up waypoints rather than route entries.
            Waypoint target_w = waypointsWalker.targetWaypoint;
            Waypoint previous_w = waypointsWalker.previousWaypoint;
            // With either end missing, the walker stays where it is for this frame.
            if(target_w != null && previous_w != null) {
                // Movement
                float delta = Time.deltaTime;
                // Jump uses the target's multiplier; Interpolate blends the multiplier along the segment.
                switch (target_w.movementSwitchMode) {
                    case Waypoint.MovementSwitchMode.Jump: 
                        // Example: deltaTime 0.02, moveSpeed 1.5 and target multiplier 2 give a
                        // step of 0.06 units. In this mode the animator float is refreshed only on
                        // enter and on arrival.
                        delta *= movementSpeeds.moveSpeed * target_w.movementSpeedMultiplier;
                        break;
                    case Waypoint.MovementSwitchMode.Interpolate: {
                            // The factor is the distance from previous over the segment length.
                            // Previous at 0, target at 10 and walker at 4 give 0.4, so multipliers
                            // 1 and 2 blend to 1.4.
                            Vector3 totalDistanceVector = previous_w.position - target_w.position;
                            float totalDistance = totalDistanceVector.magnitude;
                            float curMovementSpeedMultiplier = 1.0f;
                            if(totalDistance > Mathf.Epsilon) {
                                Vector3 distanceVector = waypointsWalker.transform.position - previous_w.position;
                                // Mathf.Lerp clamps the factor to 0..1, so a walker beyond either
                                // end of the segment uses that end's multiplier.
                                curMovementSpeedMultiplier = GetMovementSpeedMultiplier(distanceVector.magnitude / totalDistance);
                            }

                            if(speedMultiplierParamId != 0)
                                UpdateSpeedMultiplierParam(animator, curMovementSpeedMultiplier);

                            delta *= movementSpeeds.moveSpeed * curMovementSpeedMultiplier;
                        }
                        break;
                }
                Vector3 pos = Vector3.MoveTowards(waypointsWalker.transform.position, target_w.position, delta);
                // Distance is measured from the position before this frame's step, so arrival is
                // handled on the update after the walker lands on the target.
                float distance = Vector3.Distance(waypointsWalker.transform.position, target_w.position);
                // Being at the target position means the target is reached, so the walker
                // advances instead.
                if(distance > Mathf.Epsilon) {
                    // Setting new position
                    waypointsWalker.transform.position = pos;

                    // Rotation
                    float maxRotationDegreeDelta = target_w.rotationSpeed * Time.deltaTime;

                    // Turning is capped per frame: a rotationSpeed of 90 at deltaTime 0.02 allows
                    // 1.8 degrees.
                    waypointsWalker.transform.rotation = Quaternion.RotateTowards(waypointsWalker.transform.rotation, target_w.rotation, maxRotationDegreeDelta);

                    // Update atWaypoint parameter
                    if(atWaypointParamId != 0 && animator.GetBool(atWaypointParamId)) {
                        // Set atWaypoint animation signal to false when in the middle of segment
                        float distanceFromWaypoint = Vector3.Distance(pos, previous_w.position);
                        // Once the walker is waypointProximityDistance or more from the waypoint
                        // it left, the bool drops back to false.
                        if(distanceFromWaypoint >= waypointsWalker.waypointProximityDistance)
                            animator.SetBool(atWaypointParamId, false);
                    }
                } else {
                    // This waypoint is reached
                    if(target_w.atWaypointSignal && atWaypointParamId != 0)
                        animator.SetBool(atWaypointParamId, true);

                    // The walker either ends a fix-up segment or advances, loops or switches
                    // route, so the next update moves toward the new target.
                    waypointsWalker.SetNextTargetWaypoint();

                    // A factor of 0 gives the new segment's starting multiplier: the target's own
                    // in Jump mode, or the previous waypoint's in Interpolate mode.
                    if(speedMultiplierParamId != 0)
                        UpdateSpeedMultiplierParam(animator, GetMovementSpeedMultiplier(0f));
                }
            }
        }

        MovementSpeeds GetMovementSpeeds() {
            // Linear search by name. With duplicate names the first entry wins, and an empty tag
            // or no match returns null.
            if(speedsTag.Length > 0) {
                for(int i = 0; i < waypointsWalker.movementSpeeds.Length; i++) {
                    MovementSpeeds curSpeeds = waypointsWalker.movementSpeeds[i];
                    if(speedsTag == curSpeeds.name)
                        return curSpeeds;
                }
            }

            return null;
        }

        // Get animation speed multiplier
        float GetAnimationSpeedMultiplier(MovementSpeeds ms) {
            // Returns animMultiplier times moveSpeed, ignoring waypoint multipliers, and only
            // while a target exists; otherwise it returns 0.
            if(waypointsWalker != null && ms != null) {
                var target = waypointsWalker.targetWaypoint;
                if(target != null)
                    return ms.animMultiplier * ms.moveSpeed;
            }

            return 0f;
        }

        // Get movement speed multiplier
        float GetMovementSpeedMultiplier(float factor) {
            var target = waypointsWalker.targetWaypoint;
            if(target != null) {
                switch(target.movementSwitchMode) {
                    case Waypoint.MovementSwitchMode.Jump: 
                        return target.movementSpeedMultiplier;
                    case Waypoint.MovementSwitchMode.Interpolate: {
                            var previous = waypointsWalker.previousWaypoint;
                            if(previous != null)
                                return Mathf.Lerp(previous.movementSpeedMultiplier, target.movementSpeedMultiplier, factor);

                            return target.movementSpeedMultiplier;
                        }
                }
            }

            return 0f;
        }

        void UpdateSpeedMultiplierParam(Animator animator, float movementSpeedMultiplier) {
            // Example: moveSpeed 1.5, animMultiplier 2 and multiplier 1.4 give 4.2.
            float speedMultiplier = movementSpeeds.moveSpeed * movementSpeeds.animMultiplier * movementSpeedMultiplier;
            // The animator is written only when the value changed and is positive, so a zero or
            // negative product leaves the previous value in place.
            if(cachedAnimSpeedMultiplier != speedMultiplier && speedMultiplier > Mathf.Epsilon) {
                // Update animator parameter
                animator.SetFloat(speedMultiplierParamId, speedMultiplier);

                // Update cache
                cachedAnimSpeedMultiplier = speedMultiplier;
            }
        }

        #endregion
    }
}
