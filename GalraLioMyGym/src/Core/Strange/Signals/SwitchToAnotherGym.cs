/*
 * Signal carrying a Player from Network.Friends as its argument.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Network.Friends;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class SwitchToAnotherGym : Signal<Player>
    {
    }
}
