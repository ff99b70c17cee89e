/*
 * A StrangeIoC signal with no payload; its bound listeners run on every Dispatch.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class UsualStartupSequence : Signal
    {
        
    }
}
