// Stand-in for the Unity engine (UnityEngine): Camera, with the plain projection maths between
// world, viewport and screen space (perspective or orthographic; the screen is Screen.width x
// Screen.height), and the geometric helpers Ray and Plane it uses. Nothing is rendered.
using System;
using System.Linq;
using UnityEngine.Headless;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
        public static CameraCallback onPreCull;

        /// <summary>The first active and enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                return (Camera)Engine.FindObjects(typeof(Camera), false)
                    .FirstOrDefault(c => ((Camera)c).isActiveAndEnabled && ((Camera)c).CompareTag("MainCamera"));
            }
        }

        // the projection: set by whoever builds the scene's camera
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;

        // the camera draws to the whole screen
        static float Width { get { return Math.Max(1, Screen.width); } }
        static float Height { get { return Math.Max(1, Screen.height); } }
        static float Aspect { get { return Width / Height; } }

        // camera space: +z forward, scale ignored (as Unity's view matrix)
        Vector3 ToCamera(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 FromCamera(Vector3 local) { return transform.position + transform.rotation * local; }

        float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = ToCamera(position);
            float hh = HalfHeightAt(c.z);
            if (hh == 0f) return new Vector3(0.5f, 0.5f, c.z);
            float hw = hh * Aspect;
            return new Vector3((c.x / hw + 1f) / 2f, (c.y / hh + 1f) / 2f, c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeightAt(position.z), hw = hh * Aspect;
            return FromCamera(new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Width, v.y * Height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Width, position.y / Height, position.z));
        }
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            var far = ScreenToWorldPoint(new Vector3(pos.x, pos.y, farClipPlane));
            return new Ray(near, far - near);
        }
    }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get { return m_Origin; } }
        public Vector3 direction { get { return m_Direction; } }
        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
    }

    public struct Plane
    {
        readonly Vector3 m_Normal;
        readonly float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }

        /// <summary>True when the point is on the side the normal points to.</summary>
        public bool GetSide(Vector3 point) { return Vector3.Dot(m_Normal, point) + m_Distance > 0f; }

        /// <summary>The distance along the ray to the plane; false when the ray is parallel or points away.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Math.Abs(vdot) < 1e-6f) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }
}
