/*
 * Strange IoC signal with no payload, named for an achievement reaching completion.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
	[Implements]
	public class AchievementComplete : Signal {}
}
