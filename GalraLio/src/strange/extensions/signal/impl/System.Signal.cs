using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.pool.api;

namespace strange.extensions.signal.impl
{
    /// <summary>
    /// Tracks listeners by callback so one callback cannot be added twice.
    /// </summary>
    public class Signal<T> : BaseSignal, ISignal
    {
        /// <summary>
        /// A mapping collection that keeps a one-to-one correspondence between the original callback functions
        /// and wrappers created for them
        /// </summary>
        private readonly Dictionary<Action<T>, Action<T>> wrappersDictionary = new Dictionary<Action<T>, Action<T>>();

        /// <summary>
        /// A permanent listener that is only removed if the user calls RemoveAllListeners()
        /// </summary>
        /// <value>The listener.</value>
        public event Action<T> Listener;
        
        /// <summary>
        /// A one-time listener that will be removed as soon as it fires.
        /// </summary>
        /// <value>The listener.</value>
        public event Action<T> OnceListener;

        /// <summary>
        /// Add a permanent listener only if this method is not prohibited by conditions
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void TryAddListener(Action<T> callback)
        {
            // Stops quietly if this callback is already tracked, including one added with AddOnce.
            if (wrappersDictionary.ContainsKey(callback))
            {
                return ;
            }
            
            Listener = AddUnique(Listener, callback);
        }
        
        /// <summary>
        /// Add a permanent listener.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void AddListener(Action<T> callback)
        {
            // Adding a callback a second time does nothing, because AddUnique checks the
            // invocation list first.
            Listener = AddUnique(Listener, callback);
        }

        /// <summary>
        /// Add a one-time listener that will be removed as soon as it fires.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void AddOnce(Action<T> callback)
        {
            OnceListener = AddUnique(OnceListener, callback);
        }

        /// <summary>
        /// Remove the specified callback.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void RemoveListener(Action<T> callback)
        {
            // Untracked callbacks are ignored, so removing twice does nothing.
            if (!wrappersDictionary.ContainsKey(callback))
            {
                return;
            }

            // The wrapper is removed from both permanent and one-time listeners, along with its
            // dictionary entry.
            Listener -= wrappersDictionary[callback];
            OnceListener -= wrappersDictionary[callback];
            wrappersDictionary.Remove(callback);
        }

        public override List<Type> GetTypes()
        {
            return new List<Type> {typeof(T)};
        }

        /// <summary>
        /// Dispatch the specified type1.
        /// </summary>
        /// <param name="type1">Type1.</param>
        public void Dispatch(T type1)
        {
            if (Listener != null)
            {
                // Permanent listeners run first, then one-time ones, then the base dispatch with a
                // boxed argument.
                Listener(type1);
            }

            if (OnceListener != null)
            {
                OnceListener(type1);
            }

            // One-time listeners are cleared after every dispatch, together with their dictionary entries.
            if (OnceListener != null)
            {
                foreach (Delegate d in OnceListener.GetInvocationList())
                {
                    wrappersDictionary.Remove((Action<T>) d);
                }
            }
            OnceListener = null;

            object[] args = { type1 };
            Dispatch(args);    
        }

        /// <summary>
        /// Ensures uniqueness when adding a callback to the specified set of listeners.
        /// </summary>
        /// <returns>The unique.</returns>
        /// <param name="listeners">Listeners.</param>
        /// <param name="callback">Callback.</param>
        /// <param name="originalAction">Allows you to pass in the original callback so that a one-time callback can save it as the dictionary key</param>
        private Action<T> AddUnique(Action<T> listeners, Action<T> callback, Action<T> originalAction = null)
        {
            if (listeners != null && listeners.GetInvocationList().Contains(callback))
            {
                return listeners;
            }

            // Dictionary.Add throws if the key is already present in another list.
            wrappersDictionary.Add(originalAction ?? callback, callback);
            listeners += callback;

            return listeners;
        }

        /// <summary>
        /// Remove all the listeners from this Signal.
        /// </summary>
        public override void RemoveAllListeners()
        {
            Listener = null;
            OnceListener = null;
            wrappersDictionary.Clear();
            base.RemoveAllListeners(); //call this to pool the class
        }

        /// <summary>
        /// Gets or sets the listener. NOTE: this will overwrite any other listeners on this signal.
        /// </summary>
        /// <value>The listener.</value>
        public Delegate listener
        {
            get
            {
                // Reading this property installs an empty delegate, so Listener is never null
                // afterwards.
                return Listener ?? (Listener = delegate { });
            }
            set
            {
                // Replaces every permanent listener, and the wrapper dictionary is not updated.
                Listener = (Action<T>) value;
            }
        }
    }
}
