namespace Core.EventSystem
{
    /// <summary>
    /// The event channels with up to two arguments under their older namespace. They derive from
    /// the GalraLio.MyGym.Core.EventSystem channels, so Event and Send are the same static
    /// members and a handler added here hears what is sent there with the same DelegateT.
    /// </summary>
    public class StaticEvent<DelegateT> : GalraLio.MyGym.Core.EventSystem.StaticEvent<DelegateT> where DelegateT : class
    {
    }

    public class StaticEvent<DelegateT, T1> : GalraLio.MyGym.Core.EventSystem.StaticEvent<DelegateT, T1> where DelegateT : class
    {
    }

    public class StaticEvent<DelegateT, T1, T2> : GalraLio.MyGym.Core.EventSystem.StaticEvent<DelegateT, T1, T2> where DelegateT : class
    {
    }
}
