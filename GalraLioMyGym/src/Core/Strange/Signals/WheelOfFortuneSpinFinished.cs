/*
 * Declares a signal for a finished wheel spin that carries one int value.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class WheelOfFortuneSpinFinished : Signal<int>
    {
        
    }
}
