/// <summary>
/// Action delegates with more arguments than the event channels get from System.Action; used by
/// StaticEvent (Core.EventSystem and GalraLio.MyGym.Core.EventSystem) from five arguments up.
/// </summary>
public delegate void ActionPlus<T1, T2, T3, T4, T5>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);
public delegate void ActionPlus<T1, T2, T3, T4, T5, T6>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6);
public delegate void ActionPlus<T1, T2, T3, T4, T5, T6, T7>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7);
public delegate void ActionPlus<T1, T2, T3, T4, T5, T6, T7, T8>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7, T8 p8);
