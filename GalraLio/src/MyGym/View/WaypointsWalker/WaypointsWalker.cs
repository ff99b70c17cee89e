/*
 * Steps a walker through a list of routes, each an ordered array of waypoints, tracking the
 * current route plus the previous and target waypoint indexes. The animator state behaviour moves
 * the object and calls SetNextTargetWaypoint on arrival. At a route's end the walker switches
 * route by the chosen mode when several routes exist, or loops to waypoint 0 when only one does.
 * When an endpoint transform of the current segment moves, Update builds a temporary fix-up
 * segment from the walker to the nearest point on the moved segment. The previous and target
 * getters report that fix-up segment until the next arrival clears it.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.WaypointsWalker {
    // Main component to walk along waypoints
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Waypoints Walker/Waypoints Walker")]
    public class WaypointsWalker : MonoBehaviour {      
        /// <summary>
        /// Next cycles through routes in order and wraps to 0; Random picks any index, possibly the
        /// current one.
        /// </summary>
        public enum RouteSwitchMode {
            Next,
            Random
        };

        #region Internal Properties

        // Current waypoints route index
        private int currentRoute_ = -1;

        // Index of the current waypoint - previous
        private int previousWaypointIndex_ = -1;

        // Index of the current waypoint - target
        private int targetWaypointIndex_ = -1;

        /// <summary>
        /// Update sets both together when a segment endpoint moves, and SetNextTargetWaypoint
        /// clears both together. While set, they override the indexed waypoints.
        /// </summary>
        private Waypoint fixupPreviousWaypoint, fixupTargetWaypoint;

        /// <summary>
        /// Stays 0 when no name is given, which skips every write of the fix-up integer. That
        /// integer is 1 while a fix-up segment is active and 0 after it ends.
        /// </summary>
        private int fixupRouteParameterId;

        private Animator animator;

        #endregion

        #region Fields and Properties

        [InspectorHelpers.ReorderableList]
        public WaypointsRouteDefinition[] routes;

        /// <summary>
        /// Consulted by SelectNextRoute at start-up, and whenever a route's last waypoint is
        /// reached while more than one route exists.
        /// </summary>
        public RouteSwitchMode routeSwitchMode;

        [InspectorHelpers.ReorderableList]
        public MovementSpeeds[] movementSpeeds;

        public string fixupRouteParameterName;

        // Proximity distance to waypoint to set target waypoint active
        public float waypointProximityDistance = 0.1f;

        // Move to start waypoint
        public bool setToStartWaypoint = true;

        // Current waypoints route index
        public int currentRoute {
            get {
                return currentRoute_;
            }
        }

        // Index of the current waypoint - previous
        public int previousWaypointIndex {
            get {
                return previousWaypointIndex_;
            }
        }

        // Index of the current waypoint - target
        public int targetWaypointIndex {
            get {
                return targetWaypointIndex_;
            }
        }

        public Waypoint previousWaypoint {
            get {
                if(fixupPreviousWaypoint != null)
                    return fixupPreviousWaypoint;

                return (currentRoute_ < 0 || previousWaypointIndex_ < 0 ? null : routes[currentRoute_ ].waypointsList[previousWaypointIndex_]);
            }
        }

        public Waypoint targetWaypoint {
            get {
                if(fixupTargetWaypoint != null)
                    return fixupTargetWaypoint;

                return (currentRoute_ < 0 || targetWaypointIndex_ < 0 ? null : routes[currentRoute_].waypointsList[targetWaypointIndex_]);
            }
        }

        #endregion

        #region MonoBehaviour implementation

        // Called when the script instance is being loaded
        void Awake() {
            // Initialize walker parameter
            if(fixupRouteParameterName != null && fixupRouteParameterName != string.Empty)
                fixupRouteParameterId = Animator.StringToHash(fixupRouteParameterName);

            this.animator = GetComponent<Animator>();
        }

        // Use this for initialization
        void Start() {
            // Pre-initialization
            if(routes.Length > 0) {
                // Called while currentRoute_ is still -1, so Next mode starts at route 0 and any
                // pick counts as a change.
                SelectNextRoute();

                // Single-waypoint routes are not snapped; the walker walks to their only waypoint.
                if(previousWaypointIndex_ >= 0 && targetWaypointIndex_ >= 0 && currentRoute_ >= 0)
                    if(routes[currentRoute_].waypointsList.Length > 1) {
                        // Snapping puts the walker on waypoint 0, facing along waypoint 1's
                        // rotation.
                        if(setToStartWaypoint)
                            SetToStartWaypoint();
                    }
            }
        }

        // Update is called once per frame
        void Update() {
            // Check indexes
            if(currentRoute_ >= 0 && previousWaypointIndex_ >= 0 && targetWaypointIndex_ >= 0) {
                if(routes != null && routes.Length > 0) {
                    WaypointsRouteDefinition curRoute = routes[currentRoute_];
                    if(curRoute != null) {
                        Waypoint p = curRoute.waypointsList[previousWaypointIndex_];
                        Waypoint t = curRoute.waypointsList[targetWaypointIndex_];
                        // Unity sets Transform.hasChanged when a transform moves. Only the current
                        // segment's two endpoints are checked, and waypoints without a transform
                        // never trigger this.
                        if(p != null && t != null && ((p.transform != null && p.transform.hasChanged) || (t.transform != null && t.transform.hasChanged))) {
                            // A walker already standing on the target needs no fix-up, but the
                            // flags below are still cleared.
                            if(Vector3.Distance(t.position, transform.position) > Mathf.Epsilon) {
                                Vector3 tPos = transform.position;

                                Vector3 closest = FindClosestPointOnLine(p.position, t.position, tPos);

                                Vector3 toClosest = closest - tPos;
                                if(toClosest != Vector3.zero && toClosest.sqrMagnitude > Mathf.Epsilon) {
                                    // Fix-up route
                                    fixupPreviousWaypoint = new Waypoint(tPos, transform.rotation);
                                    fixupPreviousWaypoint.rotationSpeed = p.rotationSpeed;

                                    // The fix-up target faces the direction of travel. Its other
                                    // fields keep constructor defaults, so it moves in Jump mode
                                    // with multiplier 1 and never raises the at-waypoint signal.
                                    fixupTargetWaypoint = new Waypoint(closest, Quaternion.LookRotation(toClosest.normalized));
                                    fixupTargetWaypoint.rotationSpeed = t.rotationSpeed;

                                    // Init fix-up param
                                    if(animator != null && fixupRouteParameterId != 0)
                                        animator.SetInteger(fixupRouteParameterId, 1);
                                }
                            }

                            // Reset transforms changed flags
                            foreach(var wp in routes[currentRoute_].waypointsList) {
                                // Clearing the flag on every waypoint in the route stops the same
                                // move from triggering another fix-up next frame.
                                if(wp.transform != null)
                                    wp.transform.hasChanged = false;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region public API

        // Set next target waypoint
        public void SetNextTargetWaypoint() {
            // Pre-check
            if(currentRoute_ < 0)
                return;

            // Arriving at a fix-up target only ends the detour. The return leaves the route
            // indexes untouched, so the walker heads on to its original target.
            if(fixupPreviousWaypoint != null || fixupTargetWaypoint != null) {
                // Reset fix-up route
                fixupPreviousWaypoint = null;
                fixupTargetWaypoint = null;

                // Init fix-up param
                if(animator != null && fixupRouteParameterId != 0)
                    animator.SetInteger(fixupRouteParameterId, 0);

                return;
            }

            // Route end reached?
            bool lastWaypoint = (targetWaypointIndex_ >= routes[currentRoute_].waypointsList.Length - 1);
            // With one route, the else branch loops: in a 4-waypoint route, target 3 becomes
            // previous and 0 becomes the new target. In Random mode SelectNextRoute can pick the
            // same route and return false, which keeps the indexes, so the next arrival tries
            // again.
            if(lastWaypoint && routes.Length > 1) {
                // Setting next route
                if(SelectNextRoute()) {
                    if(setToStartWaypoint)
                        SetToStartWaypoint();
                }
            } else {
                // Popup waypoint data
                previousWaypointIndex_ = targetWaypointIndex_;

                // Set new target
                targetWaypointIndex_ = lastWaypoint ? 0 : targetWaypointIndex_ + 1;
            }
        }

        #endregion

        #region private API

        // Set next waypoints route index
        private bool SelectNextRoute() {
            // Save curRoute in temp
            int prev = currentRoute_;

            // Get next by mode
            switch(routeSwitchMode) {
                case RouteSwitchMode.Next:
                    // Example: with 3 routes, route 2 wraps to 0, and the initial -1 becomes 0.
                    currentRoute_ = (currentRoute_ < routes.Length - 1 ? currentRoute_ + 1 : 0);
                    break;
                case RouteSwitchMode.Random:
                    // The integer overload excludes the upper bound, giving 0 to routes.Length -
                    // 1.
                    currentRoute_ = UnityEngine.Random.Range(0, routes.Length);
                    break;
            }

            // Change route data to new if needed
            if(currentRoute_ != prev) {
                // Routes of two or more waypoints start on their first segment, 0 to 1.
                if(routes[currentRoute_].waypointsList.Length > 1) {
                    previousWaypointIndex_ = 0;
                    targetWaypointIndex_ = 1;
                } else {
                    previousWaypointIndex_ = 0;
                    // A single-waypoint route targets its only waypoint, index 0.
                    targetWaypointIndex_ = routes[currentRoute_].waypointsList.Length - 1;
                }

                return true;
            }

            return false;
        }

        // Set walker to first waypoint
        private void SetToStartWaypoint() {
            // Position
            transform.position = routes[currentRoute_].waypointsList[previousWaypointIndex_].position;

            // Rotation
            transform.rotation = routes[currentRoute_].waypointsList[targetWaypointIndex_].rotation;

            // Reset transforms changed flags
            foreach(var wp in routes[currentRoute_].waypointsList) {
                if(wp.transform != null)
                    wp.transform.hasChanged = false;
            }
        }

        /// <summary>
        /// Projects the point onto the segment and clamps it to the ends. A (0,0,0), B (10,0,0) and
        /// point (4,3,0) give (4,0,0), while point (-2,1,0) gives A. If A and B coincide, the
        /// direction normalizes to zero, t is 0 and A is returned.
        /// </summary>
        static Vector3 FindClosestPointOnLine(Vector3 vA, Vector3 vB, Vector3 vPoint) {
            // Linear algebra
            Vector3 toPoint = vPoint - vA;
            Vector3 direction = (vB - vA).normalized;

            float length = Vector3.Distance(vA, vB);
            float t = Vector3.Dot(direction, toPoint);

            // Check to see if the point is outside line segment
            if(t <= 0) return vA;
            if(t >= length) return vB;

            return vA + direction * t;
        }

        #endregion
    }

    /// <summary>
    /// A named speed set chosen through the state behaviour's speedsTag; both values also feed the
    /// animator speed multiplier.
    /// </summary>
    [System.Serializable]
    public class MovementSpeeds {
        public string name;

        // Movement speed (m/sec)
        public float moveSpeed = 1.0f;

        // Animation multiplier
        public float animMultiplier = 1.0f;
    }

    /// <summary>
    /// A route point that follows its Transform when one is assigned, and otherwise uses the stored
    /// position and rotation.
    /// </summary>
    [System.Serializable]
    public class Waypoint {
        public enum MovementSwitchMode {
            Jump,
            Interpolate
        };

        #region Internal Properties

        // Waypoint custom position
        private Vector3 position_;

        // Waypoint custom rotation
        private Quaternion rotation_;

        #endregion

        #region Fields and Properties

        // Optional transform object
        public Transform transform;

        // Signal that waypoint is reached
        public bool atWaypointSignal;

        // The speed of rotation in degrees per second
        public float rotationSpeed;

        // Multiplier to overall movement speed
        public float movementSpeedMultiplier;

        // Movement switch mode
        public MovementSwitchMode movementSwitchMode;

        public Vector3 position {
            get {
                return (transform != null ? transform.position : position_);
            }
        }

        public Quaternion rotation {
            get {
                return (transform != null ? transform.rotation : rotation_);
            }
        }

        #endregion

        #region Constructor

        public Waypoint() {
            transform = null;
            atWaypointSignal = false;
            rotationSpeed = 90.0f;
            movementSpeedMultiplier = 1.0f;
            movementSwitchMode = MovementSwitchMode.Jump;

            position_ = Vector3.zero;
            rotation_ = Quaternion.identity;
        }

        /// <summary>
        /// Used for fix-up waypoints, which carry no transform and so use the given position and
        /// rotation.
        /// </summary>
        public Waypoint(Vector3 customPosition, Quaternion customRotation) {
            transform = null;
            atWaypointSignal = false;
            rotationSpeed = 90.0f;
            movementSpeedMultiplier = 1.0f;
            movementSwitchMode = MovementSwitchMode.Jump;

            position_ = customPosition;
            rotation_ = customRotation;
        }
        #endregion
    }

    // WaypointsList definition
    [AddComponentMenu("Kingdom/View/Waypoints Walker/Waypoints Route Definition")]
    public class WaypointsRouteDefinition : MonoBehaviour {
        [InspectorHelpers.ReorderableList]
        public Waypoint[] waypointsList;
    }
}
