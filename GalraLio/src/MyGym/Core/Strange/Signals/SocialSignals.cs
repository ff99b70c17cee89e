/*
 * Social signal types. FollowerChanged carries a Player, GymLiked and both fix-help signals carry
 * an int, and FixHelpRequestShared carries nothing.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Network.Friends;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class FollowerChanged : Signal<Player>
    {
    }

    public class GymLiked : Signal<int>
    {
    }

    public class FixHelpProvided : Signal<int> // equipment id
    {
    }
    public class FixHelpRequested : Signal<int> // equipment id
    {
    }
    public class FixHelpRequestShared : Signal
    {

    }
}
