// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object. Holds a name
// and an id, compares to null once destroyed (as in Unity), and offers Instantiate, Destroy and the
// FindObjectOfType searches over the live objects kept by UnityEngine.Headless.Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Headless;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId = 1;
        /// <summary>
        /// Ids here simply count up from 1 for every object, clones included, while Unity gives
        /// objects created at runtime negative ids and loaded assets positive ones.
        /// </summary>
        int m_InstanceID = s_nextId++;
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value ?? ""; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceID; }

        internal Object ShallowClone()
        {
            var c = (Object)MemberwiseClone();
            c.m_InstanceID = s_nextId++;
            return c;
        }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return Compare(this, o);
        }

        public override string ToString() { return m_Name + " (" + GetType().FullName + ")"; }

        static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

        static bool Compare(Object a, Object b)
        {
            bool an = !IsAlive(a), bn = !IsAlive(b);
            if (an && bn) return true;
            if (an || bn) return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) { return Compare(x, y); }
        public static bool operator !=(Object x, Object y) { return !Compare(x, y); }
        public static implicit operator bool(Object exists) { return IsAlive(exists); }

        // ---- destruction ----
        /// <summary>Destroys the object at the end of the frame (Engine.Frame), as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsAlive(obj)) return;
            Engine.ScheduleDestroy(obj);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj)) return;
            Engine.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The root of whatever object is passed is moved here, while Unity moves only root
            // objects and just logs a warning when given a child.
            if (go != null) go.transform.root.gameObject.m_Scene = SceneManagement.SceneManager.DontDestroyScene;
        }

        // ---- instantiation ----
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, null, true, position, rotation); }

        // ---- searches over the live objects (active ones) ----
        public static T FindObjectOfType<T>() where T : Object { return (T)Engine.FindObjects(typeof(T), false).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjects(typeof(T), false).Cast<T>().ToArray(); }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
