/*
 * Signal carrying a List of Player objects to its listeners.
 */
using strange.extensions.signal.impl;
using System.Collections.Generic;

using GalraLio.MyGym.Core.Network.Friends;

namespace GalraLio.MyGym.Core.Strange.Signals {
	public class SocialFriendsUpdated : Signal<List<Player>> {}
}
