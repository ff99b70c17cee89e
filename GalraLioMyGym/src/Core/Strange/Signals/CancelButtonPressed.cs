/*
 * Signal with no argument; listeners are invoked with no data on dispatch.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class CancelButtonPressed : Signal
    { }
}
