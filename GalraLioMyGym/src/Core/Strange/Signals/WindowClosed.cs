/*
 * Signal carrying the closed WindowType; ShowNewsCommand and TryShowRateUsWindowCommand wait on
 * it.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements(typeof(StrangeSignalBinder))]
    public class WindowClosed : Signal<WindowType>
    {
    }
}
