/*
 * A parameterless Strange signal, usable with SignalScheduler's Signal-constrained methods.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class FriendsExpired : Signal { }
}
