using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    /// <summary>
    /// Fired without arguments when a wheel-of-fortune spin ends.
    /// </summary>
    [Implements]
    public class WheelOfFortuneSpinFinished : Signal
    {
    }
}
