/*
 * Strange IoC signal that carries one int, named for a rank update.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
	[Implements]
	public class RankUpdated : Signal<int> {}
}
