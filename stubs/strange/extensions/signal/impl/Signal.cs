// Stand-in for StrangeIoC (strange.extensions.signal.impl): ISignal and the typed signals Signal
// (no value) and Signal<T1,T2>, Signal<T1,T2,T3>, Signal<T1,T2,T3,T4> (Signal<T> is the game's own).
// Permanent listeners run first, then one-time ones (dropped after the dispatch), then the untyped
// BaseSignal listeners with the values boxed. A callback is added once only.
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.signal.api;

namespace strange.extensions.signal.impl
{
    public interface ISignal : IBaseSignal
    {
        Delegate listener { get; set; }
    }

    public class Signal : BaseSignal, ISignal
    {
        private Action listeners;
        private Action onceListeners;

        public void AddListener(Action callback)
        {
            listeners = AddUnique(listeners, callback);
        }

        public void AddOnce(Action callback)
        {
            onceListeners = AddUnique(onceListeners, callback);
        }

        public void RemoveListener(Action callback)
        {
            listeners -= callback;
            onceListeners -= callback;
        }

        public override void RemoveAllListeners()
        {
            listeners = null;
            onceListeners = null;
            base.RemoveAllListeners();
        }

        public override List<Type> GetTypes()
        {
            return new List<Type>();
        }

        public void Dispatch()
        {
            listeners?.Invoke();
            var once = onceListeners;
            onceListeners = null;
            once?.Invoke();
            Dispatch(new object[0]);
        }

        /// <summary>The permanent listeners as one delegate; setting it replaces them all.</summary>
        public Delegate listener
        {
            get { return listeners ?? (listeners = delegate { }); }
            set { listeners = (Action)value; }
        }

        private static Action AddUnique(Action current, Action callback)
        {
            if (current != null && current.GetInvocationList().Contains(callback)) return current;
            return current + callback;
        }
    }

    public class Signal<T1, T2> : BaseSignal, ISignal
    {
        private Action<T1, T2> listeners;
        private Action<T1, T2> onceListeners;

        public void AddListener(Action<T1, T2> callback)
        {
            listeners = AddUnique(listeners, callback);
        }

        public void AddOnce(Action<T1, T2> callback)
        {
            onceListeners = AddUnique(onceListeners, callback);
        }

        public void RemoveListener(Action<T1, T2> callback)
        {
            listeners -= callback;
            onceListeners -= callback;
        }

        public override void RemoveAllListeners()
        {
            listeners = null;
            onceListeners = null;
            base.RemoveAllListeners();
        }

        public override List<Type> GetTypes()
        {
            return new List<Type> { typeof(T1), typeof(T2) };
        }

        public void Dispatch(T1 type1, T2 type2)
        {
            listeners?.Invoke(type1, type2);
            var once = onceListeners;
            onceListeners = null;
            once?.Invoke(type1, type2);
            Dispatch(new object[] { type1, type2 });
        }

        /// <summary>The permanent listeners as one delegate; setting it replaces them all.</summary>
        public Delegate listener
        {
            get { return listeners ?? (listeners = delegate { }); }
            set { listeners = (Action<T1, T2>)value; }
        }

        private static Action<T1, T2> AddUnique(Action<T1, T2> current, Action<T1, T2> callback)
        {
            if (current != null && current.GetInvocationList().Contains(callback)) return current;
            return current + callback;
        }
    }

    public class Signal<T1, T2, T3> : BaseSignal, ISignal
    {
        private Action<T1, T2, T3> listeners;
        private Action<T1, T2, T3> onceListeners;

        public void AddListener(Action<T1, T2, T3> callback)
        {
            listeners = AddUnique(listeners, callback);
        }

        public void AddOnce(Action<T1, T2, T3> callback)
        {
            onceListeners = AddUnique(onceListeners, callback);
        }

        public void RemoveListener(Action<T1, T2, T3> callback)
        {
            listeners -= callback;
            onceListeners -= callback;
        }

        public override void RemoveAllListeners()
        {
            listeners = null;
            onceListeners = null;
            base.RemoveAllListeners();
        }

        public override List<Type> GetTypes()
        {
            return new List<Type> { typeof(T1), typeof(T2), typeof(T3) };
        }

        public void Dispatch(T1 type1, T2 type2, T3 type3)
        {
            listeners?.Invoke(type1, type2, type3);
            var once = onceListeners;
            onceListeners = null;
            once?.Invoke(type1, type2, type3);
            Dispatch(new object[] { type1, type2, type3 });
        }

        /// <summary>The permanent listeners as one delegate; setting it replaces them all.</summary>
        public Delegate listener
        {
            get { return listeners ?? (listeners = delegate { }); }
            set { listeners = (Action<T1, T2, T3>)value; }
        }

        private static Action<T1, T2, T3> AddUnique(Action<T1, T2, T3> current, Action<T1, T2, T3> callback)
        {
            if (current != null && current.GetInvocationList().Contains(callback)) return current;
            return current + callback;
        }
    }

    public class Signal<T1, T2, T3, T4> : BaseSignal, ISignal
    {
        private Action<T1, T2, T3, T4> listeners;
        private Action<T1, T2, T3, T4> onceListeners;

        public void AddListener(Action<T1, T2, T3, T4> callback)
        {
            listeners = AddUnique(listeners, callback);
        }

        public void AddOnce(Action<T1, T2, T3, T4> callback)
        {
            onceListeners = AddUnique(onceListeners, callback);
        }

        public void RemoveListener(Action<T1, T2, T3, T4> callback)
        {
            listeners -= callback;
            onceListeners -= callback;
        }

        public override void RemoveAllListeners()
        {
            listeners = null;
            onceListeners = null;
            base.RemoveAllListeners();
        }

        public override List<Type> GetTypes()
        {
            return new List<Type> { typeof(T1), typeof(T2), typeof(T3), typeof(T4) };
        }

        public void Dispatch(T1 type1, T2 type2, T3 type3, T4 type4)
        {
            listeners?.Invoke(type1, type2, type3, type4);
            var once = onceListeners;
            onceListeners = null;
            once?.Invoke(type1, type2, type3, type4);
            Dispatch(new object[] { type1, type2, type3, type4 });
        }

        /// <summary>The permanent listeners as one delegate; setting it replaces them all.</summary>
        public Delegate listener
        {
            get { return listeners ?? (listeners = delegate { }); }
            set { listeners = (Action<T1, T2, T3, T4>)value; }
        }

        private static Action<T1, T2, T3, T4> AddUnique(Action<T1, T2, T3, T4> current, Action<T1, T2, T3, T4> callback)
        {
            if (current != null && current.GetInvocationList().Contains(callback)) return current;
            return current + callback;
        }
    }
}
