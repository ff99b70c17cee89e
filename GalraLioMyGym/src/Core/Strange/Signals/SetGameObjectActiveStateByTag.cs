/*
 * Signal carrying a SetGameObjectActiveStateByTagRequest as its single argument.
 */
using strange.extensions.signal.impl;

using GalraLio.MyGym.Core.Strange.Commands.Technical;

namespace GalraLio.MyGym.Core.Strange.Signals {
	public class SetGameObjectActiveStateByTag : Signal<SetGameObjectActiveStateByTagRequest> {}
}
