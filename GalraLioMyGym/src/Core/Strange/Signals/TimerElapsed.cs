/*
 * Signal with no argument that just invokes listeners when dispatched.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class TimerElapsed : Signal
    {
    }
}
