/*
 * Holds the route and waypoint indices a walker follows and exposes the current previous and
 * target waypoints to the state behaviour that moves the transform. Routes are picked in order or
 * at random; at the end of a route the next is selected and the transform can snap to its start.
 * Each frame it checks whether the current route's waypoint transforms have moved; if so it
 * inserts temporary fix-up waypoints steering the walker back onto the moved segment and signals
 * the animator. The next SetNextTargetWaypoint call drops them.
 */
using System;
using GalraLio.InspectorHelpers;
using UnityEngine;

namespace GalraLio.MyGym.View.WaypointsWalker
{
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/Waypoints Walker/Waypoints Walker")]
	/// <summary>
	/// Moves and rotates the owning transform along a sequence of waypoint routes.
	/// </summary>
	public class WaypointsWalker : MonoBehaviour
    {
		/// <summary>
		/// A kind of route switching mode.
		/// </summary>
		public enum RouteSwitchMode
		{
			Next,
			Random,
		};

        #region Inspector variables

        /// <summary>
        /// Sequence of routes.
        /// </summary>
		[ReorderableList]
		public WaypointsRouteDefinition[] routes;

        /// <summary>
        /// Route switching mode.
        /// </summary>
		public RouteSwitchMode routeSwitchMode = RouteSwitchMode.Next;

		/// <summary>
		/// The distance to the waypoint required for the state machine to leave the state of at the waypot (atWaypointParameter). 
		/// </summary>
		public float waypointProximityDistance = 0.1f;

		[ReorderableList]
		public MovementSpeeds[] movementSpeeds;

		/// <summary>
		/// If true, the owning transform will be set to the start waypoint (all route) before movement.
		/// </summary>
		public bool setToStartWaypoint = true;

		/// <summary>
		/// If identified, this parameter will be set at route's redefinition (fix up route).
		/// </summary>
		public string fixupRouteParameterName;

        #endregion

		public int currentRoute
		{
			get { return currentRoute_; }
		}

		public int previousWaypointIndex
		{
			get { return previousWaypointIndex_; }
		}

		public int targetWaypointIndex
		{
			get { return targetWaypointIndex_; }
		}

		/// <summary>
		/// Fix-up waypoints take priority over the route indices; the result is null while no route
		/// is selected.
		/// </summary>
		public Waypoint previousWaypoint
		{
			get { return 
					fixupPreviousWaypoint != null ? fixupPreviousWaypoint : 
						(currentRoute_ >= 0 && previousWaypointIndex_ >= 0) ? 
                        		routes[currentRoute_].waypointsList[previousWaypointIndex_] : null; }
		}
		public Waypoint targetWaypoint
		{
			get { 
					return fixupTargetWaypoint != null ? fixupTargetWaypoint :
					(currentRoute_ >= 0 && targetWaypointIndex_ >= 0) ?
						routes[currentRoute_].waypointsList[targetWaypointIndex_] : null; 
			}
		}


		/// <summary>
		/// -1 means nothing is selected yet; Update and the waypoint properties check for it before
		/// indexing.
		/// </summary>
		int currentRoute_ = -1;
		int previousWaypointIndex_ = -1;
		int targetWaypointIndex_ = -1;

        Waypoint fixupPreviousWaypoint = null;
        Waypoint fixupTargetWaypoint = null;
		int		 fixupRouteParameterId = 0;
        Animator animator = null;

		#region Unity lifecycle methods

        void Awake() {
			if (fixupRouteParameterName != null && fixupRouteParameterName != string.Empty) {
				fixupRouteParameterId = Animator.StringToHash(fixupRouteParameterName);
			}

			this.animator = this.GetComponent<Animator>();
        }

        void Start()
        {
            // The first selection turns -1 into a route, and the snap to its start happens only if
            // that route has at least two waypoints.
            if (routes.Length > 0)
            {
                SelectNextRoute();

                if (previousWaypointIndex_ >= 0 && targetWaypointIndex_ >= 0 &&
                    currentRoute_ >= 0)
                {
                    var route = routes[currentRoute_];
					if (route.waypointsList.Length > 1) {
						if (setToStartWaypoint) SetToStartWaypoint();
					}
                }
            }
        }

        void Update()
        {
            if (currentRoute_ < 0 || previousWaypointIndex_ < 0 ||
                targetWaypointIndex_ < 0 ||
                routes == null || routes.Length == 0)
            {
                return;
            }

            var activeRoute = routes[currentRoute_];
            if (activeRoute == null) return;

            var prevWp = activeRoute.waypointsList[previousWaypointIndex_];
            var targetWp = activeRoute.waypointsList[targetWaypointIndex_];

			// Unity sets hasChanged when a transform changes; a fix-up is considered only when one
			// of the current segment's waypoints has moved.
			if (prevWp != null && targetWp != null && ((prevWp.transform != null && prevWp.transform.hasChanged) || (targetWp.transform != null && targetWp.transform.hasChanged)))
			{

				// Fix up route, change transforms right here, before move.
				if (Vector3.Distance(targetWp.position, this.transform.position) > Mathf.Epsilon) {

                    var currentPos = this.transform.position;
                    // The fix-up segment runs from the current position to the nearest point on
                    // the moved segment, facing along that offset; it is skipped if the walker
                    // already lies on the line.
                    var closestOnLinePos = FindClosestPointOnLine(prevWp.position, targetWp.position, currentPos);
					var desiredLinePos = closestOnLinePos - currentPos;
					if (desiredLinePos != Vector3.zero && desiredLinePos.sqrMagnitude > Mathf.Epsilon) {

                        this.fixupPreviousWaypoint = new Waypoint(currentPos, this.transform.rotation);
						this.fixupPreviousWaypoint.rotationSpeed = prevWp.rotationSpeed;
						this.fixupTargetWaypoint = new Waypoint(closestOnLinePos, Quaternion.LookRotation(desiredLinePos.normalized));
						this.fixupTargetWaypoint.rotationSpeed = targetWp.rotationSpeed;

						if (this.animator != null && fixupRouteParameterId != 0)
                        {
                            this.animator.SetInteger(fixupRouteParameterId, 1);
                        }
					}
				}

				// Clear changes.
                foreach (var item in routes[currentRoute_].waypointsList)
                {
					if (item.transform != null)
						item.transform.hasChanged = false;
                }
			}

        }

        #endregion

		public void SetNextTargetWaypoint()
		{
            if (currentRoute_ >= 0)
            {
                // Reaching a fix-up target only ends the detour: the route indices were left as
                // they were, so the walker next heads for the original target again.
                if (fixupPreviousWaypoint != null || fixupTargetWaypoint != null)
                {
                    this.fixupPreviousWaypoint = null;
                    this.fixupTargetWaypoint = null;

					if (this.animator != null && fixupRouteParameterId != 0) {
						this.animator.SetInteger(fixupRouteParameterId, 0);
					}
                }
				else
				{
					// With 4 waypoints, the route ends when the target index reaches 3.
					bool endOfRoute = targetWaypointIndex_ >= (routes[currentRoute_].waypointsList.Length - 1);
					
					// With a single route the else branch loops it: the last waypoint becomes
					// previous and index 0 becomes the target.
					if (endOfRoute && routes.Length > 1)
					{
						if (SelectNextRoute())
						{
							if (setToStartWaypoint)
							{
								SetToStartWaypoint();
							}
						}
					} else {

						previousWaypointIndex_ = targetWaypointIndex_;
						targetWaypointIndex_ = endOfRoute ? 0 : targetWaypointIndex_ + 1;
					}
				}
			}
		}

		bool SelectNextRoute()
		{
			int prevRoute = currentRoute_;
            switch (routeSwitchMode)
            {
                case RouteSwitchMode.Next:
					// Next wraps to 0 after the last route; from -1 the first call gives 0.
					currentRoute_ = currentRoute_ + 1 >= routes.Length ? 0 : currentRoute_ + 1; break;
                case RouteSwitchMode.Random:
					currentRoute_ = UnityEngine.Random.Range(0, routes.Length); break;
            }

			// Returns false when the chosen route equals the current one, leaving the indices
			// unchanged.
			if (currentRoute_ != prevRoute)
			{
				// A single-waypoint route gets target index 0 as well, so previous and target are
				// the same waypoint.
				if (routes[currentRoute_].waypointsList.Length > 1)
				{
					previousWaypointIndex_ = 0;
					targetWaypointIndex_ = 1;
				}
				else {
					previousWaypointIndex_ = 0;
					targetWaypointIndex_ = routes[currentRoute_].waypointsList.Length - 1;
				}

				return true;
			}
				
			return false;
		}

		void SetToStartWaypoint()
		{
            // Position comes from the start waypoint and rotation from the first target;
            // hasChanged is cleared so earlier waypoint moves do not trigger a fix-up.
            transform.position = routes[currentRoute_].waypointsList[previousWaypointIndex_].position;
            transform.rotation = routes[currentRoute_].waypointsList[targetWaypointIndex_].rotation;

            foreach(var wp in routes[currentRoute_].waypointsList)
            {
                if (wp.transform != null)
                    wp.transform.hasChanged = false;
            }
		}

		/// <summary>
		/// Finds the closest point on line to a specified point.
		/// </summary>
		/// <returns>The point on the line.</returns>
		/// <param name="vA">First line point.</param>
		/// <param name="vB">Second line point.</param>
		/// <param name="vPoint">Point to find closest point.</param>
		static Vector3 FindClosestPointOnLine(Vector3 vA, Vector3 vB, Vector3 vPoint)
        {
			// t is the distance along A to B of the point's projection, clamped to the segment:
			// with A at the origin and B at (10,0,0), the point (4,3,0) gives (4,0,0), and
			// (-2,1,0) gives A.
			var toPoint = vPoint - vA;
            var direction = (vB - vA).normalized;
			var length = Vector3.Distance(vA, vB);
			var t = Vector3.Dot(direction, toPoint);
			if (t <= 0)
				return vA;
			if (t >= length)
				return vB;
			return vA + direction * t;
        }
	}

}
