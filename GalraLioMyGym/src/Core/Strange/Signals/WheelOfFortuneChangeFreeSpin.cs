/*
 * Parameterless signal that LogicWheelOfFortune dispatches whenever its free-spin count changes.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class WheelOfFortuneChangeFreeSpin : Signal
    {
        
    }
}
