// Stand-in for the Unity engine (UnityEngine): GameObject, a named holder of components with an
// active flag, a layer, a tag and a Transform; the lifecycle calls (Awake, OnEnable, OnDisable) are
// sent by UnityEngine.Headless.Engine as the object is activated or its components are added.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Headless;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal Scene m_Scene;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool rect, Type[] components, bool asset = false)
        {
            this.name = name;
            m_IsAsset = asset;
            m_Scene = SceneManager.GetActiveScene();
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset) Engine.Register(this);
            foreach (var t in components) AddComponent(t);
        }

        /// <summary>True for a loaded prefab (an asset): it is not in any scene and gets no lifecycle calls.</summary>
        internal bool m_IsAsset;
        internal bool IsAsset { get { return transform.root.gameObject.m_IsAsset; } }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        internal void SetTransform(Transform t)
        {
            m_Components[0] = t;
            t.m_GameObject = this;
            m_Transform = t;
        }

        /// <summary>
        /// Any int is kept as the layer here, while Unity accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list; FindGameObjectWithTag below likewise just gives
        /// null for an unknown tag where Unity throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public Scene scene { get { return transform.root.gameObject.m_Scene; } }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                var p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.Refresh(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    var rt = new RectTransform();
                    rt.CopyFrom(m_Transform);
                    SetTransform(rt);
                    return rt;
                }
                return m_Transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var required in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (required != null && GetComponent(required) == null && !required.IsAbstract) AddComponent(required);
            var c = Engine.CreateComponent(componentType);
            c.m_GameObject = this;
            m_Components.Add(c);
            c.OnAdded();
            Engine.ComponentAdded(c);
            return c;
        }

        internal IEnumerable<Component> Live { get { return m_Components.Where(c => !c.m_Destroyed); } }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return Live.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return Live.OfType<T>().ToArray(); }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.m_Children.ToArray())
                foreach (var g in child.gameObject.SelfAndDescendants(includeInactive))
                    yield return g;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var g in SelfAndDescendants(includeInactive))
            {
                var c = g.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return SelfAndDescendants(includeInactive).SelectMany(g => g.Live.OfType<T>()).ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return SelfAndDescendants(includeInactive).SelectMany(g => g.Live.Where(type.IsInstanceOfType)).ToArray(); }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        // ---- searches ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                // A path is traversed like a path name: from a root object when it starts with
                // '/', else below any object.
                bool fromRoot = name.StartsWith("/");
                var parts = name.TrimStart('/').Split('/');
                return Engine.LiveGameObjects().FirstOrDefault(g => g.activeInHierarchy && EndsWithPath(g.transform, parts, fromRoot));
            }
            return Engine.LiveGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        static bool EndsWithPath(Transform t, string[] parts, bool fromRoot)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return !fromRoot || t == null;
        }
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.LiveGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }

        /// <summary>
        /// Only a MeshFilter and a MeshRenderer are added here, with no mesh set and no collider,
        /// whereas Unity's CreatePrimitive also assigns the built-in mesh and material and adds the
        /// matching collider (a BoxCollider for a Cube, for example).
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            return go;
        }
    }

    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
}
