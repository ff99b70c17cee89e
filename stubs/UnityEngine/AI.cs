// Stand-in for the Unity engine's navigation (UnityEngine.AI). There is no baked navigation mesh:
// every point counts as on the mesh (SamplePosition answers the point itself), a path is the
// straight line from the agent to its destination, and an enabled agent with a path walks along
// that line at its speed each frame until it is within its stopping distance.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
    }

    public struct OffMeshLinkData
    {
        public bool valid;
        public Vector3 endPos;
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get { return m_Status; } }

        internal void SetStraight(Vector3 from, Vector3 to)
        {
            m_Corners = new[] { from, to };
            m_Status = NavMeshPathStatus.PathComplete;
        }
    }

    public static class NavMesh
    {
        internal const int AllAreas = -1;

        /// <summary>
        /// Index of a navigation area. Only Unity's built-in areas exist, as the project's own area
        /// settings are not part of the sources: other names give -1.
        /// </summary>
        public static int GetAreaFromName(string areaName)
        {
            switch (areaName)
            {
                case "Walkable": return 0;
                case "Not Walkable": return 1;
                case "Jump": return 2;
                default: return -1;
            }
        }

        /// <summary>Every point lies on the stand-in's mesh, so the nearest mesh point is the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, distance = 0f };
            return true;
        }
    }

    public sealed class NavMeshObstacle : Behaviour
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private float m_BaseOffset;
        [SerializeField] private float m_Speed = 3.5f;
        [SerializeField] private float m_StoppingDistance;
        [SerializeField] private int m_AvoidancePriority = 50;
        [SerializeField] private int m_AreaMask = NavMesh.AllAreas;
        [SerializeField] private bool m_AutoTraverseOffMeshLink = true;

        [NonSerialized] private NavMeshPath m_Path;
        [NonSerialized] private Vector3 m_Destination;
        [NonSerialized] private Vector3 m_Velocity;
        [NonSerialized] private bool m_Scheduled;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public float baseOffset { get { return m_BaseOffset; } set { m_BaseOffset = value; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float stoppingDistance { get { return m_StoppingDistance; } set { m_StoppingDistance = value; } }
        public int avoidancePriority { get { return m_AvoidancePriority; } set { m_AvoidancePriority = value; } }
        public int areaMask { get { return m_AreaMask; } set { m_AreaMask = value; } }
        public bool autoTraverseOffMeshLink { get { return m_AutoTraverseOffMeshLink; } set { m_AutoTraverseOffMeshLink = value; } }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool updateUpAxis { get; set; } = true;

        /// <summary>An enabled agent on an active object stands on the mesh (the mesh is everywhere).</summary>
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        /// <summary>The straight paths have no off-mesh links.</summary>
        public bool isOnOffMeshLink { get { return false; } }
        public OffMeshLinkData currentOffMeshLinkData { get { return new OffMeshLinkData(); } }

        /// <summary>Paths are made at once, never in the background.</summary>
        public bool pathPending { get { return false; } }
        public bool hasPath { get { return m_Path != null && isActiveAndEnabled; } }
        public NavMeshPathStatus pathStatus { get { return m_Path == null ? NavMeshPathStatus.PathInvalid : m_Path.status; } }
        public Vector3 destination { get { return m_Path != null ? m_Destination : transform.position; } set { SetDestination(value); } }
        public Vector3 steeringTarget { get { return m_Path != null ? m_Destination : transform.position; } }
        public Vector3 velocity { get { return m_Path != null ? m_Velocity : Vector3.zero; } }
        /// <summary>The distance left along the straight path; 0 with no path.</summary>
        public float remainingDistance { get { return m_Path != null ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            var path = new NavMeshPath();
            path.SetStraight(transform.position, target);
            return SetPath(path);
        }

        public bool SetPath(NavMeshPath path)
        {
            if (!isOnNavMesh || path == null || path.m_Corners.Length == 0 || path.m_Status == NavMeshPathStatus.PathInvalid)
                return false;
            m_Path = new NavMeshPath { m_Corners = path.corners, m_Status = path.m_Status };
            m_Destination = path.m_Corners[path.m_Corners.Length - 1];
            m_Velocity = Vector3.zero;
            Schedule();
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"CalculatePath\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            path.SetStraight(transform.position, targetPosition);
            return true;
        }

        public void ResetPath()
        {
            m_Path = null;
            m_Velocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            ResetPath();
            transform.position = newPosition;
            return true;
        }

        public void CompleteOffMeshLink() { }

        /// <summary>Steps the agent at the start of every frame while it has a path.</summary>
        private void Schedule()
        {
            if (m_Scheduled) return;
            m_Scheduled = true;
            UnityEngine.Headless.Engine.AtFrameStart(() =>
            {
                m_Scheduled = false;
                if (m_Path == null || m_Destroyed) return;
                // A disabled agent leaves the mesh and loses its path, as in Unity.
                if (!isActiveAndEnabled) { ResetPath(); return; }
                Step();
                Schedule();
            });
        }

        /// <summary>Walks along the straight path; stops within the stopping distance, keeping the path.</summary>
        private void Step()
        {
            float dt = Time.deltaTime;
            Vector3 pos = transform.position;
            Vector3 to = m_Destination - pos;
            float dist = to.magnitude;
            if (dist <= Math.Max(m_StoppingDistance, 1e-4f) || dt <= 0f || m_Speed <= 0f)
            {
                m_Velocity = Vector3.zero;
                return;
            }
            Vector3 dir = to / dist;
            m_Velocity = dir * m_Speed;
            // The last step ends just inside the stopping distance (on the destination when it is 0).
            Vector3 next = m_Speed * dt < dist - Math.Max(m_StoppingDistance, 1e-4f)
                ? pos + dir * (m_Speed * dt)
                : m_Destination - dir * (m_StoppingDistance * 0.99f);
            if (updatePosition) transform.position = next;
            if (updateRotation)
            {
                var flat = new Vector3(dir.x, 0f, dir.z);
                if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
            }
        }
    }
}
