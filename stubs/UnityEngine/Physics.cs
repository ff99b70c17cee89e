// Stand-in for the Unity engine (UnityEngine): Physics (rays against the colliders' boxes),
// RaycastHit, LayerMask with Unity's built-in layer names, and the 2D box collider.
using System;
using System.Linq;
using UnityEngine.Headless;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    /// <summary>The physics' queries against the colliders' boxes (their world bounds).</summary>
    public static class Physics
    {
        /// <summary>Every active, enabled collider (no trigger) whose box the ray goes through, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var hits = Engine.FindObjects(typeof(Collider), false).Cast<Collider>().Where(c => c.enabled && !c.isTrigger)
                .Select(c => new { collider = c, distance = Enter(ray, c.bounds) }).Where(h => h.distance >= 0f).OrderBy(h => h.distance);
            return hits.Select(h => new RaycastHit { collider = h.collider, distance = h.distance, point = ray.GetPoint(h.distance) }).ToArray();
        }

        /// <summary>Where the ray enters the box (0 from inside it), or -1 where it misses (the slabs' test).</summary>
        static float Enter(Ray ray, Bounds box)
        {
            float near = 0f, far = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = ray.origin[axis], direction = ray.direction[axis], min = box.min[axis], max = box.max[axis];
                if (Math.Abs(direction) < 1e-8f)
                {
                    if (origin < min || origin > max) return -1f;
                    continue;
                }
                float a = (min - origin) / direction, b = (max - origin) / direction;
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
                if (near > far) return -1f;
            }
            return near;
        }
    }

    [Serializable]
    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI";
        }

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        /// <summary>The project's layer settings are not shipped: a layer name the code asks for that is
        /// not one of Unity's built-in layers gets the next free user layer (8..31), so each name keeps
        /// one layer of its own for the run; -1 once all 32 are taken.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = Array.IndexOf(s_Names, layerName);
            if (i >= 0) return i;
            for (i = 8; i < 32; i++)
                if (s_Names[i] == null) { s_Names[i] = layerName; return i; }
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}

namespace UnityEngine
{
    public enum SpriteAlignment { Center = 0, TopLeft = 1, TopCenter = 2, TopRight = 3, LeftCenter = 4, RightCenter = 5, BottomLeft = 6, BottomCenter = 7, BottomRight = 8, Custom = 9 }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    /// <summary>Fits itself to the sprite of the object's SpriteRenderer when added, as in Unity.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override void OnAdded()
        {
            var sr = GetComponent<SpriteRenderer>();
            var s = sr == null ? null : sr.sprite;
            if (s == null) return;
            var r = s.rect;
            size = new Vector2(r.width, r.height) / s.pixelsPerUnit;
            offset = (new Vector2(r.width, r.height) / 2f - s.pivot) / s.pixelsPerUnit;
        }
    }
}
