/*
 * Strange IoC signal with no payload, named for an achievement being claimed.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
	[Implements]
	public class AchievementClaimed : Signal {}
}
