/*
 * Signal carrying a Player from the Network.Friends namespace to listeners.
 */
using strange.extensions.signal.impl;

using GalraLio.MyGym.Core.Network.Friends;

namespace GalraLio.MyGym.Core.Strange.Signals {
	public class FollowerChanged : Signal<Player> {}
}
