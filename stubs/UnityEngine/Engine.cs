// Stand-in for the Unity engine (UnityEngine): the headless player loop. Keeps the live objects,
// sends the lifecycle messages by reflection as Unity does (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit, and a physics step's
// OnTriggerEnter/OnTriggerExit), runs coroutines and
// Invoke calls, copies objects for Instantiate, and carries out Destroy and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.Headless
{
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Object> s_Assets = new List<Object>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<Action> s_FrameStartActions = new List<Action>();
        static readonly List<GameObject> s_Deferred = new List<GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int s_Defer;
        static readonly MainThreadContext s_Context = new MainThreadContext();

        // the thread that first touches the engine is its main thread until one runs a frame
        static Engine() { s_Context.Install(); }

        /// <summary>Runs the continuations that code on other threads (or awaits) posted to the main
        /// thread, once a frame, as Unity's synchronization context does.</summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_Queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();
            Thread m_Main;

            /// <summary>The thread that runs the frames is the main thread.</summary>
            public void Install()
            {
                m_Main = Thread.CurrentThread;
                if (Current != this) SetSynchronizationContext(this);
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (m_Queue) m_Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == m_Main) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() { return this; }

            public void Clear() { lock (m_Queue) m_Queue.Clear(); }

            public void RunPosted()
            {
                KeyValuePair<SendOrPostCallback, object>[] work;
                lock (m_Queue) { work = m_Queue.ToArray(); m_Queue.Clear(); }
                foreach (var w in work)
                {
                    try { w.Key(w.Value); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        /// <summary>Makes the root objects of the scene of that name (called by SceneManager.LoadScene*).</summary>
        public static Func<string, GameObject[]> SceneBuilder;

        /// <summary>Set by Application.Quit(): the player loop should stop and call Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        public class PendingInvoke
        {
            public string Method;
            public float Due;
            public float Repeat;
        }

        // ---------------------------------------------------------------- registry
        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static void RegisterAsset(Object o) { s_Assets.Add(o); }
        internal static void AssetCreated(ScriptableObject so)
        {
            Call(so, "Awake");
            Call(so, "OnEnable");
        }
        internal static IEnumerable<GameObject> LiveGameObjects() { return s_Objects.Where(g => !g.m_Destroyed && !g.IsAsset).ToArray(); }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || go.IsAsset || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
            }
            foreach (var a in s_Assets.ToArray())
                if (!a.m_Destroyed && type.IsInstanceOfType(a)) result.Add(a);
            return result;
        }

        // ---------------------------------------------------------------- reflection
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            MethodInfo m;
            if (s_Methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == paramCount && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            s_Methods[key] = m;
            return m;
        }

        static object Call(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        internal static Component CreateComponent(Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("AddComponent: '" + type.FullName + "' is not a concrete Component type");
            return (Component)Activator.CreateInstance(type, true);
        }

        // ---------------------------------------------------------------- lifecycle
        internal static void ComponentAdded(Component c)
        {
            if (c.m_GameObject.IsAsset) return;
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            Refresh(c.m_GameObject, false);
        }

        internal static void BeginDefer() { s_Defer++; }
        internal static void EndDefer()
        {
            if (--s_Defer > 0) return;
            var list = s_Deferred.ToArray();
            s_Deferred.Clear();
            foreach (var go in list.Distinct()) if (!go.m_Destroyed) Refresh(go);
        }

        /// <summary>Brings the components of go (and of its children when recursive) in line with its
        /// active state: Awake and OnEnable when active, OnDisable when inactive.</summary>
        internal static void Refresh(GameObject go, bool recursive = true)
        {
            if (go == null || go.m_Destroyed || go.IsAsset) return;
            if (s_Defer > 0) { s_Deferred.Add(go); return; }
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                bool active = go.activeInHierarchy;
                if (active)
                {
                    if (!c.m_Awoken)
                    {
                        c.m_Awoken = true;
                        if (c is MonoBehaviour) Call(c, "Awake");
                        if (c.m_Destroyed || !go.activeInHierarchy) continue;
                    }
                    var b = c as Behaviour;
                    if (b != null && b.m_Enabled && !b.m_EnableSent)
                    {
                        b.m_EnableSent = true;
                        var mb = b as MonoBehaviour;
                        if (mb != null)
                        {
                            if (!mb.m_Started && !s_PendingStart.Contains(mb)) s_PendingStart.Add(mb);
                            Call(mb, "OnEnable");
                        }
                    }
                    else if (b != null && !b.m_Enabled && b.m_EnableSent)
                    {
                        b.m_EnableSent = false;
                        if (b is MonoBehaviour) Call(b, "OnDisable");
                    }
                }
                else
                {
                    var b = c as Behaviour;
                    if (b != null && b.m_EnableSent)
                    {
                        b.m_EnableSent = false;
                        if (b is MonoBehaviour) Call(b, "OnDisable");
                    }
                    // an inactive object runs no coroutines
                    if (c is MonoBehaviour mb)
                        foreach (var co in mb.m_Coroutines.ToArray()) co.Stop();
                }
            }
            if (recursive && !go.m_Destroyed)
                foreach (var child in go.transform.m_Children.ToArray()) Refresh(child.gameObject);
        }

        // ---------------------------------------------------------------- frame
        /// <summary>Runs one frame of dt seconds (real time; Time.deltaTime is dt * Time.timeScale).</summary>
        public static void Frame(float dt)
        {
            s_Context.Install();
            Time.Advance(dt);
            foreach (var a in s_FrameStartActions.ToArray()) { s_FrameStartActions.Remove(a); Guard(a); }

            // Start, before the first Update of each behaviour
            RunPendingStarts();
            // the physics step, before Update: its trigger contacts
            RunTriggerContacts();

            // This loop never sends FixedUpdate, unlike Unity, which calls it on each fixed-time
            // physics step.
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.isActiveAndEnabled) Call(mb, "Update");

            s_Context.RunPosted();
            RunInvokes();
            RunCoroutines(false);
            RunPendingStarts();

            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");

            RunCoroutines(true);
            RunDestroyQueue();
            Input.EndFrame();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        static readonly HashSet<(Collider, Collider)> s_TriggerContacts = new HashSet<(Collider, Collider)>();

        /// <summary>Tells the objects of a trigger and of a collider that moves with a rigidbody (or of two
        /// triggers, one with a rigidbody) when their boxes come to overlap (OnTriggerEnter) and when they
        /// part (OnTriggerExit), as the physics step does; a collider disabled, inactive or destroyed leaves
        /// its contacts untold.</summary>
        static void RunTriggerContacts()
        {
            // This stub tests overlap on axis-aligned bounds, where Unity tests the colliders'
            // actual shapes, so rotated or non-box colliders can report contacts that Unity would
            // not. OnTriggerStay is never sent here, unlike Unity, which sends it on each physics
            // step while a pair still overlaps.
            var colliders = FindObjects(typeof(Collider), false).Cast<Collider>().Where(c => c.enabled).ToList();
            var moving = colliders.Where(c => c.attachedRigidbody != null).ToList();
            var touching = new HashSet<(Collider, Collider)>();
            if (moving.Count > 0)
            {
                var bounds = colliders.ToDictionary(c => c, c => c.bounds);
                foreach (var a in moving)
                    foreach (var b in colliders)
                        if (a != b && (a.isTrigger || b.isTrigger) && !touching.Contains((b, a)) && bounds[a].Intersects(bounds[b]))
                            touching.Add((a, b));
            }
            var live = new HashSet<Collider>(colliders);
            var parted = s_TriggerContacts.Where(p => !touching.Contains(p) && live.Contains(p.Item1) && live.Contains(p.Item2)).ToList();
            var entered = touching.Where(p => !s_TriggerContacts.Contains(p)).ToList();
            s_TriggerContacts.Clear();
            s_TriggerContacts.UnionWith(touching);
            foreach (var p in parted) TellContact(p, "OnTriggerExit");
            foreach (var p in entered) TellContact(p, "OnTriggerEnter");
        }

        static void TellContact((Collider, Collider) contact, string message)
        {
            // Only active and enabled behaviours are told here, unlike Unity, which also sends
            // trigger messages to disabled MonoBehaviours so that they can enable themselves in
            // response.
            foreach (var mb in contact.Item1.gameObject.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Call(mb, message, contact.Item2);
            foreach (var mb in contact.Item2.gameObject.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Call(mb, message, contact.Item1);
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void RunPendingStarts()
        {
            while (true)
            {
                var ready = s_PendingStart.Where(mb => !mb.m_Destroyed && mb.isActiveAndEnabled).ToArray();
                if (ready.Length == 0) break;
                foreach (var mb in ready)
                {
                    s_PendingStart.Remove(mb);
                    if (mb.m_Started || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    var r = Call(mb, "Start") as IEnumerator;
                    if (r != null) mb.StartCoroutine(r);
                }
            }
            s_PendingStart.RemoveAll(mb => mb.m_Destroyed);
        }

        /// <summary>Sends OnApplicationPause(paused) to the active behaviours.</summary>
        public static void Pause(bool paused)
        {
            // Only OnApplicationPause is sent here, unlike Unity, which also sends
            // OnApplicationFocus when the app loses or regains focus.
            Application.isFocused = !paused;
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnApplicationPause", paused);
        }

        /// <summary>Lets real time pass with no frame run, as while the app is paused in the background.</summary>
        public static void PassTime(float seconds)
        {
            Time.Pass(seconds);
        }

        /// <summary>Sends OnApplicationQuit, then destroys every object (OnDisable, OnDestroy): the loaded
        /// scenes' first, those kept across loads (DontDestroyOnLoad) last.</summary>
        public static void Quit()
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnApplicationQuit");
            Application.RaiseQuitting();
            DestroyAll();
        }

        /// <summary>Destroys every object and sets the clock back to 0 (for tests).</summary>
        public static void Reset()
        {
            DestroyAll();
            s_Objects.Clear();
            s_Assets.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_FrameStartActions.Clear();
            s_Deferred.Clear();
            s_TriggerContacts.Clear();
            s_Defer = 0;
            s_Context.Clear();
            QuitRequested = false;
            Time.ResetClock();
            SceneManager.ResetScenes();
        }

        static void DestroyAll()
        {
            foreach (var go in s_Objects.OrderBy(g => g.m_Scene == SceneManager.DontDestroyScene).ToArray())
                if (!go.m_Destroyed && go.transform.parent == null) DestroyNow(go);
            foreach (var a in s_Assets.ToArray()) if (!a.m_Destroyed) DestroyNow(a);
        }

        internal static void AtFrameStart(Action a) { s_FrameStartActions.Add(a); }

        // ---------------------------------------------------------------- destroy
        internal static void ScheduleDestroy(Object o) { s_DestroyQueue.Add(o); }

        static void RunDestroyQueue()
        {
            var queue = s_DestroyQueue.ToArray();
            s_DestroyQueue.Clear();
            foreach (var o in queue) if (!o.m_Destroyed) DestroyNow(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go) { DestroyGameObject(go); return; }
            if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (o is Component c)
            {
                var b = c as Behaviour;
                if (b != null && b.m_EnableSent)
                {
                    b.m_EnableSent = false;
                    if (b is MonoBehaviour) Call(b, "OnDisable");
                }
                if (c.m_Awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                Kill(c);
                c.m_GameObject?.m_Components.Remove(c);
                return;
            }
            if (o is ScriptableObject)
            {
                Call(o, "OnDisable");
                Call(o, "OnDestroy");
            }
            o.m_Destroyed = true;
            s_Assets.Remove(o);
        }

        static void Kill(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                foreach (var co in mb.m_Coroutines.ToArray()) co.Stop();
                mb.m_Invokes.Clear();
                s_PendingStart.Remove(mb);
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = go.SelfAndDescendants(true).Where(g => !g.m_Destroyed).ToList();
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is Behaviour b && b.m_EnableSent && !b.m_Destroyed)
                    {
                        b.m_EnableSent = false;
                        if (b is MonoBehaviour) Call(b, "OnDisable");
                    }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c.m_Awoken && !c.m_Destroyed && c is MonoBehaviour) Call(c, "OnDestroy");
            foreach (var g in all)
            {
                foreach (var c in g.m_Components.ToArray()) Kill(c);
                g.m_Destroyed = true;
                s_Objects.Remove(g);
            }
            go.transform.DetachFromParent();
        }

        // ---------------------------------------------------------------- invoke
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (FindMethod(mb.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            mb.m_Invokes.Add(new PendingInvoke { Method = method, Due = Time.time + time, Repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || mb.m_Invokes.Count == 0 || !mb.gameObject.activeInHierarchy) continue;
                foreach (var inv in mb.m_Invokes.ToArray())
                {
                    if (inv.Due > Time.time || !mb.m_Invokes.Contains(inv)) continue;
                    if (inv.Repeat < 0f) mb.m_Invokes.Remove(inv);
                    else inv.Due = inv.Repeat > 0f ? inv.Due + inv.Repeat : Time.time + Time.deltaTime;
                    Call(mb, inv.Method);
                    if (mb.m_Destroyed) break;
                }
            }
        }

        // ---------------------------------------------------------------- coroutines
        internal static void StartCoroutine(Coroutine c)
        {
            s_Coroutines.Add(c);
            Step(c);
        }

        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Owner.m_Destroyed) { c.Stop(); return; }
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.Stop(); return; }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { c.Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                c.m_WaitFrame = Time.frameCount;
                var ws = y as WaitForSeconds;
                if (ws != null) c.m_ResumeAt = Time.time + ws.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var y = c.m_Wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y is Coroutine other) return other.m_Done;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (y is AsyncOperation op) return op.isDone;
            if (Time.frameCount <= c.m_WaitFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.m_ResumeAt;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed) { c.Stop(); continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---------------------------------------------------------------- instantiate
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go)
                return CloneGameObject(go, parent, worldSpace, position, rotation, null);
            if (original is Component comp)
            {
                int index = comp.gameObject.m_Components.IndexOf(comp);
                var map = new Dictionary<Object, Object>();
                var clone = CloneGameObject(comp.gameObject, parent, worldSpace, position, rotation, map);
                return map.TryGetValue(comp, out var mapped) ? mapped : clone.m_Components[index];
            }
            if (original is ScriptableObject)
            {
                // the serialized fields are copied (lists and serializable classes too), as Unity does
                var so = ScriptableObject.CreateUnawakened(original.GetType());
                CopyFields(original, so, new Dictionary<Object, Object>());
                so.name = original.name + "(Clone)";
                AssetCreated(so);
                return so;
            }
            var copy = original is Material mat ? new Material(mat) : original.ShallowClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneGameObject(GameObject src, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation, Dictionary<Object, Object> map)
        {
            map = map ?? new Dictionary<Object, Object>();
            BeginDefer();
            GameObject root;
            try
            {
                var pairs = new List<KeyValuePair<Component, Component>>();
                root = CopyTree(src, map, pairs);
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
                // a state machine's graph is copied with it, as Unity's copy of a PlayMakerFSM has it
                foreach (var p in pairs) if (p.Key is PlayMakerFSM fsm) ((PlayMakerFSM)p.Value).Fsm.CopyGraph(fsm.Fsm);
                root.name = src.name + "(Clone)";
                if (position.HasValue)
                {
                    root.transform.SetParent(parent, false);
                    root.transform.position = position.Value;
                    root.transform.rotation = rotation ?? Quaternion.identity;
                }
                else if (parent != null)
                {
                    if (worldSpace)
                    {
                        root.transform.localPosition = src.transform.position;
                        root.transform.localRotation = src.transform.rotation;
                        root.transform.localScale = src.transform.lossyScale;
                    }
                    root.transform.SetParent(parent, worldSpace);
                }
            }
            finally { EndDefer(); }
            Refresh(root);
            return root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform, new Type[0]);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.hideFlags = src.hideFlags;
            map[src] = dst;
            var st = src.transform;
            var dt = dst.transform;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            if (st is RectTransform srt) ((RectTransform)dt).CopyRect(srt);
            map[st] = dt;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = CreateComponent(c.GetType());
                nc.m_GameObject = dst;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                dst.m_Components.Add(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
                ComponentAdded(nc);
            }
            foreach (var child in st.m_Children.ToArray())
            {
                if (child.m_Destroyed) continue;
                var cc = CopyTree(child.gameObject, map, pairs);
                cc.transform.SetParent(dt, false);
            }
            return dst;
        }

        static readonly HashSet<Type> s_CoreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(ScriptableObject)
        };

        /// <summary>Copies the fields Unity serializes: public or [SerializeField] ones (all of them on
        /// engine types) of serializable types; references to objects of the copied hierarchy are
        /// turned to their copies, lists, arrays and [Serializable] classes are copied too.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = src.GetType(); t != null && !s_CoreTypes.Contains(t) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null) continue;
                    if (!IsSerializable(f.FieldType, engineType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        static bool IsSerializable(Type t, bool engineType)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), engineType);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], engineType);
            if (t.IsInterface || t.IsAbstract) return false;
            if (engineType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy, unlike Unity, whose serializer gives a null
            // field of a [Serializable] class a new default instance.
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) list.Add(CopyValue(e, map, depth + 1));
                return list;
            }
            if (depth >= 10 || typeof(Delegate).IsAssignableFrom(t)) return v;
            // The copy takes the value's runtime type, unlike Unity, which copies a plain
            // [Serializable] field as its declared type, so there a subclass instance would come
            // back as the base class.
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
