/*
 * Signal with no argument; listeners are invoked without any payload.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class RestoreMyGym : Signal
    {
        
    }
}
