/*
 * Signal that passes a Player from the friends network namespace as its payload.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;
    using Core.Network.Friends;

    public class SwitchToAnotherGym : Signal<Player>
    {
    }
}
