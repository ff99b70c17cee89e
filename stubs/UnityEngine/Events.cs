// Stand-in for the Unity engine's event classes (UnityEngine.Events): UnityAction delegates and
// UnityEvent with 0 to 4 arguments. Listeners added at run time are called in the order they were
// added; a listener removed or added during Invoke takes effect from the next Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners added from code are not serialized, so a copied object does not keep them.
        [NonSerialized] internal readonly List<Delegate> m_Calls = new List<Delegate>();

        internal void Add(Delegate call) { if (call != null) m_Calls.Add(call); }
        internal void Remove(Delegate call)
        {
            // Removes every registration of the same target and method, as Unity does.
            m_Calls.RemoveAll(c => c.Equals(call));
        }
        internal Delegate[] Snapshot() { return m_Calls.ToArray(); }

        public void RemoveAllListeners() { m_Calls.Clear(); }

        // The calls set up in the editor: this build has no scene files, and a scene's calls are
        // added at run time (the Player adds a prefab's so), so the calls added are counted.
        public int GetPersistentEventCount() { return m_Calls.Count; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke()
        {
            foreach (var c in Snapshot()) ((UnityAction)c)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0)
        {
            foreach (var c in Snapshot()) ((UnityAction<T0>)c)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var c in Snapshot()) ((UnityAction<T0, T1>)c)(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var c in Snapshot()) ((UnityAction<T0, T1, T2>)c)(arg0, arg1, arg2);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (var c in Snapshot()) ((UnityAction<T0, T1, T2, T3>)c)(arg0, arg1, arg2, arg3);
        }
    }
}
