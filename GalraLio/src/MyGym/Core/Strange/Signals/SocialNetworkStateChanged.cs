/*
 * A Strange signal carrying a NetworkType together with a LoginResult.
 */
using strange.extensions.signal.impl;

using GalraLio.MyGym.Core.SocialAPI;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class SocialNetworkStateChanged : Signal<NetworkType, LoginResult> { }
}
