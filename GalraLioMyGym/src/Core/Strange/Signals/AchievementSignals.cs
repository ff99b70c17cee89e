/*
 * StrangeIoC signals for achievement completion and claiming, and a rank update carrying an int.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class AchievementComplete : Signal
    {
    }

    [Implements]
    public class AchievementClaimed : Signal
    {
    }

    [Implements]
    public class RankUpdated : Signal<int>
    {
    }
}
