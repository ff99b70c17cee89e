/*
 * Signal carrying a SocialNetworkType paired with a SocialNetworkState value.
 */
using strange.extensions.signal.impl;

using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Core.Strange.Signals {
	public class SocialNetworkStateChanged : Signal<SocialNetworkType, SocialNetworkState> {}
}
