/*
 * Signal with no argument; dispatching it invokes listeners with no data.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class ReloadGameCompletely : Signal
    {
    }
}
