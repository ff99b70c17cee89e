using System;

namespace GalraLio.MyGym.Core.EventSystem
{
    /// <summary>
    /// A process-wide event channel keyed by DelegateT: every distinct DelegateT closes its own
    /// generic type and so holds its own static handler list, even when the argument types match.
    /// Event classes derive from it (class LevelUpEvent : StaticEvent<LevelUpEvent.Delegate, int>)
    /// and are used as StaticEvent<X.Delegate, ...>.Event += handler / Send(...). Handlers run
    /// synchronously on the sender's thread in subscription order; with none, Send does nothing.
    /// </summary>
    public class StaticEvent<DelegateT> where DelegateT : class
    {
        public static event Action Event;

        public static void Send()
        {
            Event?.Invoke();
        }
    }

    public class StaticEvent<DelegateT, T1> where DelegateT : class
    {
        public static event Action<T1> Event;

        public static void Send(T1 p1)
        {
            Event?.Invoke(p1);
        }
    }

    public class StaticEvent<DelegateT, T1, T2> where DelegateT : class
    {
        public static event Action<T1, T2> Event;

        public static void Send(T1 p1, T2 p2)
        {
            Event?.Invoke(p1, p2);
        }
    }

    public class StaticEvent<DelegateT, T1, T2, T3> where DelegateT : class
    {
        public static event Action<T1, T2, T3> Event;

        public static void Send(T1 p1, T2 p2, T3 p3)
        {
            Event?.Invoke(p1, p2, p3);
        }
    }

    public class StaticEvent<DelegateT, T1, T2, T3, T4> where DelegateT : class
    {
        public static event Action<T1, T2, T3, T4> Event;

        public static void Send(T1 p1, T2 p2, T3 p3, T4 p4)
        {
            Event?.Invoke(p1, p2, p3, p4);
        }
    }

    public class StaticEvent<DelegateT, T1, T2, T3, T4, T5> where DelegateT : class
    {
        public static event ActionPlus<T1, T2, T3, T4, T5> Event;

        public static void Send(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5)
        {
            Event?.Invoke(p1, p2, p3, p4, p5);
        }
    }

    public class StaticEvent<DelegateT, T1, T2, T3, T4, T5, T6> where DelegateT : class
    {
        public static event ActionPlus<T1, T2, T3, T4, T5, T6> Event;

        public static void Send(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6)
        {
            Event?.Invoke(p1, p2, p3, p4, p5, p6);
        }
    }

    public class StaticEvent<DelegateT, T1, T2, T3, T4, T5, T6, T7> where DelegateT : class
    {
        public static event ActionPlus<T1, T2, T3, T4, T5, T6, T7> Event;

        public static void Send(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7)
        {
            Event?.Invoke(p1, p2, p3, p4, p5, p6, p7);
        }
    }
}
