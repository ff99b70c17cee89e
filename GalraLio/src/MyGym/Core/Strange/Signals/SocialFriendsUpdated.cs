/*
 * A Strange signal whose listeners receive a list of Player objects.
 */
using System.Collections.Generic;

using strange.extensions.signal.impl;

using GalraLio.MyGym.Core.Network.Friends;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class SocialFriendsUpdated : Signal<List<Player>> { }
}
