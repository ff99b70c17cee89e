/*
 * Signal carrying a single bool value to its listeners when dispatched.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class ApplicationPausedSignal : Signal<bool>
    {
    }
}
