/*
 * StrangeIoC signal with a single int payload for daily quest count updates.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class DailyQuestsCountUpdated : Signal<int>
    {
    }
}
