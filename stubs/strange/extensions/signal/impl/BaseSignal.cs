// Stand-in for StrangeIoC (strange.extensions.signal.impl): the untyped base of every signal. Typed
// signals call Dispatch(object[]) after their own listeners; binders (the command binder) listen here
// with (signal, arguments) callbacks. A callback is added once only.
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.signal.api;

namespace strange.extensions.signal.impl
{
    public class BaseSignal : IBaseSignal
    {
        private Action<IBaseSignal, object[]> baseListener;
        private Action<IBaseSignal, object[]> onceBaseListener;

        public void Dispatch(object[] args)
        {
            baseListener?.Invoke(this, args);
            var once = onceBaseListener;
            onceBaseListener = null;
            once?.Invoke(this, args);
        }

        /// <summary>The types of the values the signal carries, in order (none here).</summary>
        public virtual List<Type> GetTypes()
        {
            return new List<Type>();
        }

        public void AddListener(Action<IBaseSignal, object[]> callback)
        {
            baseListener = AddUnique(baseListener, callback);
        }

        public void AddOnce(Action<IBaseSignal, object[]> callback)
        {
            onceBaseListener = AddUnique(onceBaseListener, callback);
        }

        public void RemoveListener(Action<IBaseSignal, object[]> callback)
        {
            baseListener -= callback;
            onceBaseListener -= callback;
        }

        public virtual void RemoveAllListeners()
        {
            baseListener = null;
            onceBaseListener = null;
        }

        private static Action<IBaseSignal, object[]> AddUnique(Action<IBaseSignal, object[]> listeners, Action<IBaseSignal, object[]> callback)
        {
            if (listeners != null && listeners.GetInvocationList().Contains(callback)) return listeners;
            return listeners + callback;
        }
    }
}
