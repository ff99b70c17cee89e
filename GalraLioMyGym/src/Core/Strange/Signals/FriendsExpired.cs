/*
 * Signal with no argument; dispatching it just invokes the registered listeners.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class FriendsExpired : Signal { }
}
