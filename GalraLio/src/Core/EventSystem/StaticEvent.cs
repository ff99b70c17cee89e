/*
 * Each generic class below keeps one static multicast delegate per closed type and acts as a
 * global publish/subscribe channel. Listeners attach through Event, and Send calls them
 * synchronously on the caller's thread. DelegateT is never used in the bodies, so it only
 * separates channels: two closed types that differ only in DelegateT get separate static fields
 * and do not share subscribers. Adding and removing listeners uses lock-free compare-and-swap
 * loops, so concurrent subscriptions are not lost. The classes differ only in argument count;
 * those with five to eight arguments use ActionPlus instead of Action.
 */
using System;

namespace Core.EventSystem
{
    /// <summary>
    /// Three-argument channel; the DelegateT : class constraint only limits which types can be used
    /// as the channel key.
    /// </summary>
    public class StaticEvent<DelegateT, T1, T2, T3> where DelegateT: class
    {
        /// <summary>
        /// Holds the combined subscriber list for this closed generic type and is shared by every
        /// caller that names the same type arguments; it is null when there are no subscribers.
        /// </summary>
        private static Action<T1, T2, T3> eventInvoker;

        public static event Action<T1, T2, T3> Event
        {
            // O is the snapshot, and CompareExchange stores Combine(O, value) only if the field
            // still equals O; otherwise C holds the newer value and the loop rebuilds from it.
            // Example: threads A and B both read null and A wins, so B sees C == A's handler,
            // retries and stores Combine(A's, B's).
            add { Action<T1, T2, T3> O = eventInvoker, C; while (O != (C = System.Threading.Interlocked.CompareExchange(ref eventInvoker, (Action<T1, T2, T3>)Delegate.Combine(O, value), O))) O = C; }
            // Same retry loop with Delegate.Remove, which drops the last matching occurrence;
            // removing a handler that is not subscribed leaves the list unchanged, and removing
            // the only handler sets the field back to null.
            remove { Action<T1, T2, T3> O = eventInvoker, C; while (O != (C = System.Threading.Interlocked.CompareExchange(ref eventInvoker, (Action<T1, T2, T3>)Delegate.Remove(O, value), O))) O = C; }
        }

        /// <summary>
        /// Handlers run in subscription order; an exception from one propagates to the caller of
        /// Send, and the handlers after it do not run.
        /// </summary>
        public static void Send(T1 p1, T2 p2, T3 p3)
        {
            if (eventInvoker != null)
            {
                eventInvoker(p1, p2, p3);
            }
        }
    }

    /// <summary>
    /// Four-argument channel, with the same add, remove and send pattern as the three-argument
    /// version.
    /// </summary>
    public class StaticEvent<DelegateT, T1, T2, T3, T4> where DelegateT: class
    {
        private static Action<T1, T2, T3, T4> eventInvoker;

        public static event Action<T1, T2, T3, T4> Event
        {
            add { Action<T1, T2, T3, T4> O = eventInvoker, C; while (O != (C = System.Threading.Interlocked.CompareExchange(ref eventInvoker, (Action<T1, T2, T3, T4>)Delegate.Combine(O, value), O))) O = C; }
            remove { Action<T1, T2, T3, T4> O = eventInvoker, C; while (O != (C = System.Threading.Interlocked.CompareExchange(ref eventInvoker, (Action<T1, T2, T3, T4>)Delegate.Remove(O, value), O))) O = C; }
        }

        public static void Send(T1 p1, T2 p2, T3 p3, T4 p4)
        {
            if (eventInvoker != null)
            {
                eventInvoker(p1, p2, p3, p4);
            }
        }
    }
    /// <summary>
    /// From five arguments up, the field and event use ActionPlus; subscription and dispatch are
    /// unchanged.
    /// </summary>
    public class StaticEvent<DelegateT, T1, T2, T3, T4, T5> where DelegateT: class
    {
        private static ActionPlus<T1, T2, T3, T4, T5> eventInvoker;

        public static event ActionPlus<T1, T2, T3, T4, T5> Event
        {
            add { ActionPlus<T1, T2, T3, T4, T5> O = eventInvoker, C; while (O != (C = System.Threading.Interlocked.CompareExchange(ref eventInvoker, (ActionPlus<T1, T2, T3, T4, T5>)Delegate.Combine(O, value), O))) O = C; }
            remove { ActionPlus<T1, T2, T3, T4, T5> O = eventInvoker, C; while (O != (C = System.Threading.Interlocked.CompareExchange(ref eventInvoker, (ActionPlus<T1, T2, T3, T4, T5>)Delegate.Remove(O, value), O))) O = C; }
        }

        public static void Send(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5)
        {
            if (eventInvoker != null)
            {
                eventInvoker(p1, p2, p3, p4, p5);
            }
        }
    }
    /// <summary>
    /// Six-argument channel, with the same pattern.
    /// </summary>
    public class StaticEvent<DelegateT, T1, T2, T3, T4, T5, T6> where DelegateT: class
    {
        private static ActionPlus<T1, T2, T3, T4, T5, T6> eventInvoker;

        public static event ActionPlus<T1, T2, T3, T4, T5, T6> Event
        {
            add { ActionPlus<T1, T2, T3, T4, T5, T6> O = eventInvoker, C; while (O != (C = System.Threading.Interlocked.CompareExchange(ref eventInvoker, (ActionPlus<T1, T2, T3, T4, T5, T6>)Delegate.Combine(O, value), O))) O = C; }
            remove { ActionPlus<T1, T2, T3, T4, T5, T6> O = eventInvoker, C; while (O != (C = System.Threading.Interlocked.CompareExchange(ref eventInvoker, (ActionPlus<T1, T2, T3, T4, T5, T6>)Delegate.Remove(O, value), O))) O = C; }
        }

        public static void Send(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6)
        {
            if (eventInvoker != null)
            {
                eventInvoker(p1, p2, p3, p4, p5, p6);
            }
        }
    }
    /// <summary>
    /// Seven-argument channel, with the same pattern.
    /// </summary>
    public class StaticEvent<DelegateT, T1, T2, T3, T4, T5, T6, T7> where DelegateT: class
    {
        private static ActionPlus<T1, T2, T3, T4, T5, T6, T7> eventInvoker;

        public static event ActionPlus<T1, T2, T3, T4, T5, T6, T7> Event
        {
            add { ActionPlus<T1, T2, T3, T4, T5, T6, T7> O = eventInvoker, C; while (O != (C = System.Threading.Interlocked.CompareExchange(ref eventInvoker, (ActionPlus<T1, T2, T3, T4, T5, T6, T7>)Delegate.Combine(O, value), O))) O = C; }
            remove { ActionPlus<T1, T2, T3, T4, T5, T6, T7> O = eventInvoker, C; while (O != (C = System.Threading.Interlocked.CompareExchange(ref eventInvoker, (ActionPlus<T1, T2, T3, T4, T5, T6, T7>)Delegate.Remove(O, value), O))) O = C; }
        }

        public static void Send(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7)
        {
            if (eventInvoker != null)
            {
                eventInvoker(p1, p2, p3, p4, p5, p6, p7);
            }
        }
    }
    /// <summary>
    /// Eight-argument channel, with the same pattern.
    /// </summary>
    public class StaticEvent<DelegateT, T1, T2, T3, T4, T5, T6, T7, T8> where DelegateT: class
    {
        private static ActionPlus<T1, T2, T3, T4, T5, T6, T7, T8> eventInvoker;

        public static event ActionPlus<T1, T2, T3, T4, T5, T6, T7, T8> Event
        {
            add { ActionPlus<T1, T2, T3, T4, T5, T6, T7, T8> O = eventInvoker, C; while (O != (C = System.Threading.Interlocked.CompareExchange(ref eventInvoker, (ActionPlus<T1, T2, T3, T4, T5, T6, T7, T8>)Delegate.Combine(O, value), O))) O = C; }
            remove { ActionPlus<T1, T2, T3, T4, T5, T6, T7, T8> O = eventInvoker, C; while (O != (C = System.Threading.Interlocked.CompareExchange(ref eventInvoker, (ActionPlus<T1, T2, T3, T4, T5, T6, T7, T8>)Delegate.Remove(O, value), O))) O = C; }
        }

        public static void Send(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7, T8 p8)
        {
            if (eventInvoker != null)
            {
                eventInvoker(p1, p2, p3, p4, p5, p6, p7, p8);
            }
        }
    }
}
