/*
 * Drives a NavMeshAgent for one move at a time and reports how that move ends. A caller starts a
 * move with StartNavigation, which sets up the agent through NavigateCommon and turns the
 * component on. Update then runs each frame: it raises onNavigationUpdate while the agent is
 * moving, and raises onNavigationComplete with the outcome once the agent has stayed near its
 * goal, has been judged stuck, or has lost its path. StopMovement restores the agent's radius and
 * avoidance priority, clears the timers and turns the component off, so Update only runs during a
 * move. When links are in Manual mode, a coroutine moves the transform across each off-mesh link.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

namespace GalraLio.MyGym.View.NavigationHelpers
{
    /// <summary>
    /// Decorates navigation functional around NavMeshAgent.
    /// </summary>
    [RequireComponent(typeof(NavMeshAgent))]
    [AddComponentMenu("Kingdom/View/Navigation Helpers/Navigation Controller")]
    public class NavigationController : MonoBehaviour
    {
        /// <summary>
        /// Two uses: StartNavigation returns Complete when the agent accepted the destination or
        /// path, not when it arrived. onNavigationComplete carries the final outcome of the move.
        /// </summary>
        public enum NavigationResult
        {
            Complete,
            Failed,
            Stuck,
            NoNavMesh
        }

        /// <summary>
        /// Automatic lets the agent cross links itself. Manual makes Update run TraverseLinkLinear.
        /// With None, auto traversal is off and Update's manual branch is skipped, so this class
        /// never crosses a link.
        /// </summary>
        public enum LinkTraverseMode
        {
            Automatic,
            Manual,
            None
        }

        public event Action onNavigationUpdate;
        public event Action<NavigationResult> onNavigationComplete;

        /// <summary>
        /// Read in StopMovement and subtracted from the initial avoidance priority of the stopped
        /// agent. When it is null, the delta is 0.
        /// </summary>
        public Func<int> onGetStoppedAvoidanceDelta;

        [SerializeField]
        protected bool updateUpAxis = false;

        [SerializeField]
        [Tooltip("Time to wait until real stop when already in proximity of destination.")]
        protected float stoppingDecisionTime = 0.5f;

        [Tooltip("Time range to use for measuring real passed distance and decide to go to 'stuck detection' state.")]
        [SerializeField]
        protected float stuckDetectionTime = 0.333f;

        [Tooltip("Time passed in a stuck detected state after which actor tries to pass by reducing its radius.")]
        [SerializeField]
        protected float stuckFixingTime = 0.5f;

        [Tooltip("Time passed in a stuck detected state after which it's decided that actor is stuck forever and failed to navigate.")]
        [SerializeField]
        protected float stuckDecisionTime = 1.5f;

        [Tooltip("Percentage (0..1) of navigation agent speed below which agent's velocity is starting to be treated as 'stuck'.")]
        [Range(0f, 1f)]
        [SerializeField]
        protected float stuckDecisionVelocityFactor = 0.25f;

        /// <summary>
        /// For each detection period in which the agent moved fast enough, the accumulated stuck
        /// time drops by that period's length times this factor. It never goes below 0.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField]
        protected float stuckDecisionTimeKnobackFactor = 0.75f;

        [Tooltip("Percentage (0..1) of initial agent radius below which agent's radius is not reduced.")]
        [Range(0f, 1f)]
        [SerializeField]
        protected float stuckFixingMinAgentRadius = 0.25f;

        [Tooltip("Rate of radius reducing speed per second of time passed in a 'stuck fixing state'\n\n(e.g. 0.5 means 'reduce radius by factor of 1/2 if staying in fixing state for 1 second').")]
        [Range(0f, 10f)]
        [SerializeField]
        protected float stuckFixingRadiusChangeRate = 0.75f;

        [Tooltip("Multiplier for agent's height to use as 'max distance' limiter to use in a call to NavMesh.SamplePosition().")]
        [Range(1f, 10f)]
        [SerializeField]
        protected float sampleAreaMaxDistanceHeightMultiplier = 2f;

        /// <summary>
        /// Cached in Awake. The initial priority and radius saved below are the baseline that
        /// NavigateCommon, StopMovement and the stuck detector all restore to or scale from.
        /// </summary>
        private NavMeshAgent navMeshAgent = null;
        private LinkTraverseMode linkTraverseMode = LinkTraverseMode.Automatic;
        private IEnumerator linkTraverseJob = null;
        private int initialAvoidancePriority = 0;
        private float initialAgentRadius = 0f;

        // Common properties
        private float previousRemainingDistance = -1f;

        // Stopping
        private float timePassedInProximity = 0f;
        /// <summary>
        /// Stuck time built up over slow periods. It is compared with stuckFixingTime and
        /// stuckDecisionTime.
        /// </summary>
        private float timePassedInStuckDetectionState = 0f;
        /// <summary>
        /// Speed threshold in units per second, fixed in NavigateCommon from the speed at the start
        /// of the move.
        /// </summary>
        private float stuckDecisionVelocity = 0f;
        private float stuckDetectionTimeLeft = 0f;

        public Vector3 velocity { get { return (navMeshAgent == null) ? (Vector3.zero) : (navMeshAgent.velocity); } }

        private void Awake()
        {
            navMeshAgent = GetComponent<NavMeshAgent>();
            initialAvoidancePriority = navMeshAgent.avoidancePriority;
            initialAgentRadius = navMeshAgent.radius;
            // Before any move has started, the mode follows whatever the agent was set up with.
            linkTraverseMode = (navMeshAgent.autoTraverseOffMeshLink ? LinkTraverseMode.Automatic : LinkTraverseMode.Manual);
        }

        private void Start()
        {
            if (navMeshAgent != null)
            {
                navMeshAgent.updateUpAxis = updateUpAxis;
                // Disabled so Update does not run until NavigateCommon turns the component on.
                enabled = false;
            }
        }

        private void Update()
        {
            // This also catches a failed StartNavigation made off the mesh: NavigateCommon has
            // already enabled the component, so the next frame reports NoNavMesh here.
            if ((navMeshAgent == null) || (!navMeshAgent.isOnNavMesh))
            {
                StopMovement();
                Debug.LogWarning("Missing NavMeshAgent or not on NavMesh, stopping!");
                if (onNavigationComplete != null) onNavigationComplete(NavigationResult.NoNavMesh);
                return;
            }

            // Special case. Manual off mesh link traverse.
            if ((linkTraverseMode == LinkTraverseMode.Manual) && navMeshAgent.isOnOffMeshLink)
            {
                OffMeshLinkData linkData = navMeshAgent.currentOffMeshLinkData;
                if (linkData.valid)
                {
                    // Only one traversal runs at a time. The coroutine clears the field itself
                    // when it finishes.
                    if (linkTraverseJob == null)
                    {
                        // baseOffset is added because the link end point lies on the mesh surface,
                        // while the transform sits baseOffset above it.
                        linkTraverseJob = TraverseLinkLinear(navMeshAgent.currentOffMeshLinkData.endPos + (Vector3.up * navMeshAgent.baseOffset));
                        StartCoroutine(linkTraverseJob);
                    }
                    if (onNavigationUpdate != null) onNavigationUpdate();
                    // Returning here leaves the proximity and stuck timers untouched while a link
                    // is being crossed.
                    return;
                }
            }

            // Common state check
            bool hasPath = navMeshAgent.hasPath;
            bool isPathPending = navMeshAgent.pathPending;
            // The agent's remainingDistance along the path is used. Its value counts only while the
            // path is not pending.
            float remainingDistance = navMeshAgent.remainingDistance;

            // The agent must stay within stopping distance for stoppingDecisionTime in a row. Any
            // frame outside that distance resets the count.
            if (hasPath && (!isPathPending) && (remainingDistance <= navMeshAgent.stoppingDistance))
            {
                timePassedInProximity += Time.deltaTime;
            }
            else
            {
                timePassedInProximity = 0f;
            }

            // The stuck detector only advances on frames that have a computed path.
            bool isStuckFailure = (hasPath) && (!isPathPending) && (DetectStuckCondition(remainingDistance));
            // 3rd 'hasPath &&' check is not needed since in 'stuck state' there are its own timers.

            if (isStuckFailure || (timePassedInProximity >= stoppingDecisionTime) || ((!hasPath) && (!isPathPending)))
            {
                // We need stop in case we are stuck or got close enough to our destination.
                NavigationResult statusToSend = ((isStuckFailure) ? (NavigationResult.Stuck) : ((navMeshAgent.pathStatus != NavMeshPathStatus.PathComplete) ? (NavigationResult.Failed) : NavigationResult.Complete));
                // Stuck takes priority. Otherwise a partial or invalid path gives Failed even when
                // the agent got close. For example, an agent that reaches the end of a PathPartial
                // path and waits 0.5 s reports Failed.
                StopMovement();
                if (onNavigationComplete != null) onNavigationComplete(statusToSend);
            }
            else if ((hasPath) && (!isPathPending))
            {
                // We need to notify that we are continuing moving.
                if (onNavigationUpdate != null) onNavigationUpdate();
            }

            // Otherwise we have no path or failed to set it, or to reach destination in given time,
            // we should stop and inform onCompleteNavigation.
            // In such a situation, the destination is not achievable and the stopping distance need to be bigger to pass stopping condition.
        }

        /// <summary>
        /// On success the agent just starts moving. If it fails while on the mesh, the move is
        /// stopped at once. If it fails off the mesh, the component stays enabled and Update
        /// reports NoNavMesh through the event on the next frame.
        /// </summary>
        public NavigationResult StartNavigation(Vector3 destination, float speed, LinkTraverseMode linkTraverseMode, int priorityDelta, int areaMask)
        {
            if (navMeshAgent != null)
            {

                NavigateCommon(speed, linkTraverseMode, priorityDelta, areaMask);

                if (navMeshAgent.SetDestination(destination))
                {
                    return NavigationResult.Complete;
                }
                else
                {
                    if (navMeshAgent.isOnNavMesh)
                    {
                        Debug.LogWarningFormat("Name: {0}. Failed to set destination. Destination: {1}, Priority delta: {2}.", gameObject.name, destination, priorityDelta);
                        StopMovement();
                        return NavigationResult.Failed;
                    }
                    else
                    {
                        Debug.LogErrorFormat("Name: {0}. Failed to set destination. Destination: {1}, Priority delta: {2}. Not on NavMesh!", gameObject.name, destination, priorityDelta);
                        return NavigationResult.NoNavMesh;
                    }
                }
            }

            // No NavMeshAgent means false by itself.
            return NavigationResult.Failed;
        }

        /// <summary>
        /// Same flow as the destination overload, using a precomputed path. The log shows the
        /// path's last corner, or "&lt;empty&gt;" when it has no corners.
        /// </summary>
        public NavigationResult StartNavigation(NavMeshPath path, float speed, LinkTraverseMode linkTraverseMode, int priorityDelta, int areaMask)
        {
            if (navMeshAgent != null)
            {
                NavigateCommon(speed, linkTraverseMode, priorityDelta, areaMask);
                if (navMeshAgent.SetPath(path))
                {
                    return NavigationResult.Complete;
                }
                else
                {
                    if (navMeshAgent.isOnNavMesh)
                    {
                        Debug.LogWarningFormat("Name: {0}. Failed to set navigation path: Path last corner: {1}, Status: {2}, Priority delta: {3}.",
                            gameObject.name, ((path.corners == null) || (path.corners.Length <= 0)) ? ("<empty>") : (path.corners[path.corners.Length - 1].ToString()), path.status, priorityDelta);
                        StopMovement();
                        return NavigationResult.Failed;
                    }
                    else
                    {
                        Debug.LogWarningFormat("Name: {0}. Failed to set navigation path: Path last corner: {1}, Status: {2}, Priority delta: {3}. Not on NavMesh!",
                            gameObject.name, ((path.corners == null) || (path.corners.Length <= 0)) ? ("<empty>") : (path.corners[path.corners.Length - 1].ToString()), path.status, priorityDelta);
                        return NavigationResult.NoNavMesh;
                    }
                }
            }

            // No NavMeshAgent means false by itself.
            return NavigationResult.Failed;
        }

        public bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit)
        {
            if (navMeshAgent != null)
            {
                // The search radius grows with the agent's height: height 2 with multiplier 2
                // searches within 4 units.
                return NavMesh.SamplePosition(sourcePosition, out hit, navMeshAgent.height * sampleAreaMaxDistanceHeightMultiplier, navMeshAgent.areaMask);
            }

            hit = new NavMeshHit();
            return false;
        }

        public bool SamplePosition(Vector3 sourcePosition, float maxDistance, out NavMeshHit hit)
        {
            if (navMeshAgent != null)
            {
                return NavMesh.SamplePosition(sourcePosition, out hit, maxDistance, navMeshAgent.areaMask);
            }

            hit = new NavMeshHit();
            return false;
        }

        /// <summary>
        /// Only retargets the agent. It does not reset the timers or enable the component, so it
        /// only continues a move when the component is already enabled.
        /// </summary>
        public bool ChangeDestination(Vector3 destination)
        {
            return ((navMeshAgent != null) && (navMeshAgent.enabled) && (navMeshAgent.SetDestination(destination)));
        }

        /// <summary>
        /// Used both to finish a move and to cancel one. It never raises onNavigationComplete
        /// itself, so callers that need the event raise it separately, as Update does.
        /// </summary>
        public void StopMovement()
        {
            if (navMeshAgent != null)
            {
                if (navMeshAgent.enabled)
                {
                    navMeshAgent.ResetPath();
                }
                navMeshAgent.avoidancePriority = initialAvoidancePriority - ((onGetStoppedAvoidanceDelta == null) ? (0) : (onGetStoppedAvoidanceDelta()));
                if (navMeshAgent.radius != initialAgentRadius)
                {
                    navMeshAgent.radius = initialAgentRadius;
                }
                navMeshAgent.updatePosition = true;
            }

            if (linkTraverseJob != null)
            {
                StopCoroutine(linkTraverseJob);
                linkTraverseJob = null;
            }

            // A negative value tells DetectStuckCondition to begin a fresh measuring period on its
            // next call.
            previousRemainingDistance = -1f;
            timePassedInProximity = timePassedInStuckDetectionState = 0f;
            enabled = false;
        }

        /// <summary>
        /// Speeds at or below Mathf.Epsilon are ignored. stuckDecisionVelocity keeps the value
        /// computed from the speed at the start of the move.
        /// </summary>
        public void SetSpeed(float speed)
        {
            if (speed > Mathf.Epsilon)
            {
                navMeshAgent.speed = speed;
            }
        }

        /// <summary>
        /// Temporarily applies the given area mask and enables the agent so CalculatePath can run,
        /// then restores both. An areaMask of 0 means the agent's own mask is used. A null path is
        /// created before use.
        /// </summary>
        public bool CalculatePath(Vector3 destination, int areaMask, ref NavMeshPath path)
        {
            if (navMeshAgent != null)
            {
                if (path == null) path = new NavMeshPath();
                int agentAreaMask = navMeshAgent.areaMask;
                bool prevEnabled = navMeshAgent.enabled;
                if (areaMask != 0)
                {
                    navMeshAgent.areaMask = areaMask;
                }
                navMeshAgent.enabled = true;
                bool result = navMeshAgent.CalculatePath(destination, path);
                if (areaMask != 0)
                {
                    navMeshAgent.areaMask = agentAreaMask;
                }
                navMeshAgent.enabled = prevEnabled;
                return result;
            }

            return false;
        }

        /// <summary>
        /// Warp is followed by StopMovement, so any running move ends without an
        /// onNavigationComplete event.
        /// </summary>
        public bool TeleportTo(Vector3 worldPosition)
        {
            if (navMeshAgent != null)
            {
                bool result = navMeshAgent.Warp(worldPosition);
                StopMovement();
                return result;
            }

            return false;
        }

        /// <summary>
        /// Shared setup for both StartNavigation overloads. Speeds at or below Mathf.Epsilon keep
        /// the agent's current speed.
        /// </summary>
        private void NavigateCommon(float speed, LinkTraverseMode linkTraverseMode, int priorityDelta, int areaMask)
        {
            if (speed > Mathf.Epsilon)
            {
                navMeshAgent.speed = speed;
            }

            this.linkTraverseMode = linkTraverseMode;
            navMeshAgent.autoTraverseOffMeshLink = (linkTraverseMode == LinkTraverseMode.Automatic);
            navMeshAgent.avoidancePriority = initialAvoidancePriority - priorityDelta;
            navMeshAgent.radius = initialAgentRadius;

            // Prepare stuck state detector.
            stuckDecisionVelocity = stuckDecisionVelocityFactor * navMeshAgent.speed;

            // Start with a fresh state if we want a new path.
            previousRemainingDistance = -1f;
            timePassedInProximity = timePassedInStuckDetectionState = 0f;

            // NOTE: here after 'enabled' is 'true', Update() might be called.
            enabled = true;

            // Set area NavMesh area
            if (areaMask != 0)
            {
                navMeshAgent.areaMask = areaMask;
            }

            // And applying all navigation luggage to the NavMeshAgent.
            navMeshAgent.enabled = true;
            // Position updates may have been turned off by an interrupted link traversal, so they
            // are switched back on here.
            navMeshAgent.updatePosition = true;
        }

        /// <summary>
        /// Measures progress over fixed periods instead of single frames. The first call records
        /// the remaining distance. Later calls count down the period, and once it has run out they
        /// compare distances. Example: period 0.333 s ending at -0.01 s left gives 0.343 s; the
        /// distance going from 10 to 9.9 gives 0.1 / 0.343 ≈ 0.29 units per second. With a 1 unit
        /// per second threshold, that adds 0.343 s of stuck time. Setting stuckDecisionVelocity,
        /// stuckDecisionTime or stuckDetectionTime to zero or less turns detection off.
        /// </summary>
        private bool DetectStuckCondition(float remainingDistance)
        {
            bool result = false;

            // Get delta time for this tick.
            float deltaTime = Time.deltaTime;

            // Check if the detector should work at all.
            bool detectorEnabled = ((stuckDecisionVelocity > 0f) && (stuckDecisionTime > 0f) && (stuckDetectionTime > 0f) && (deltaTime > Mathf.Epsilon));

            if (detectorEnabled)
            {
                // Figure out if it is a begin of a period to watch.
                if (previousRemainingDistance < 0f)
                {
                    // Current time will be a begin time.
                    previousRemainingDistance = remainingDistance;
                    stuckDetectionTimeLeft = stuckDetectionTime;
                }
                else
                {
                    // Check that period has not been over yet.
                    if (stuckDetectionTimeLeft > 0f)
                    {
                        // Period is still ticking.
                        stuckDetectionTimeLeft -= deltaTime;
                    }
                    else
                    {
                        // Period was over.
                        // We should calculate the current velocity.
                        float realDetectionTime = stuckDetectionTime - stuckDetectionTimeLeft;
                        // Distance to the destination is measured along the agent's path.
                        float realPassedDistance = Math.Abs(previousRemainingDistance - remainingDistance);
                        // realDetectionTime is at least stuckDetectionTime, because the period
                        // only ends once the time left is zero or less.
                        float realVelocity = realPassedDistance / realDetectionTime;

                        if (realVelocity <= stuckDecisionVelocity)
                        {
                            timePassedInStuckDetectionState += realDetectionTime;
                            if (timePassedInStuckDetectionState >= stuckDecisionTime)
                            {
                                // Final decision - NavMeshAgent is blocked and can not continue moving.
                                result = true;
                            }
                        }
                        else
                        {
                            // Lostening a little bit time knoback factor.
                            timePassedInStuckDetectionState = Mathf.Max(0f, timePassedInStuckDetectionState - (realDetectionTime * stuckDecisionTimeKnobackFactor));
                        }

                        // It is not a first detector tick. It can decide.
                        previousRemainingDistance = remainingDistance;
                        // Reset period. Here 'stuckDetectionTimeLeft' or 'timePassedInStuckDetectionState' don't matter. But it is not the last period.
                        stuckDetectionTimeLeft = stuckDetectionTime;
                    }
                }

                // The radius shrinks linearly after stuckFixingTime, with a floor. Example with
                // the defaults: stuck time 1.0 gives 1 - (0.5 × 0.75) = 0.625, so a 0.5 radius
                // becomes 0.3125. The 0.25 floor is reached at a stuck time of 1.5, the same as
                // the default decision time.
                if (timePassedInStuckDetectionState >= stuckFixingTime)
                {
                    // We need to fix a radius and let a moving process continue. Calculate all fixed parameters.
                    float fixedRadius = initialAgentRadius * Math.Max(stuckFixingMinAgentRadius, (1f - ((timePassedInStuckDetectionState - stuckFixingTime) * stuckFixingRadiusChangeRate)));
                    if (fixedRadius != navMeshAgent.radius)
                    {
                        navMeshAgent.radius = fixedRadius;
                    }
                }
                else
                {
                    // Once enough progress brings the stuck time back below stuckFixingTime, the
                    // full radius comes back.
                    if (initialAgentRadius != navMeshAgent.radius)
                    {
                        navMeshAgent.radius = initialAgentRadius;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Moves the transform in a straight line toward the link end at the agent's speed. Agent
        /// position updates are off meanwhile so the agent does not pull the transform back. The
        /// move ends within 20% of the radius of the target, for example 0.1 units for a 0.5
        /// radius. The link is then completed and normal updates resume.
        /// </summary>
        private IEnumerator TraverseLinkLinear(Vector3 endPos)
        {
            navMeshAgent.updatePosition = false;

            while (Vector3.Distance(navMeshAgent.transform.position, endPos) > navMeshAgent.radius * 0.2f)
            {
                navMeshAgent.transform.position = Vector3.MoveTowards(navMeshAgent.transform.position, endPos, navMeshAgent.speed * Time.deltaTime);
                yield return null;
            }

            navMeshAgent.CompleteOffMeshLink();
            navMeshAgent.updatePosition = true;
            linkTraverseJob = null;
        }
    }
}
