/*
 * Signal carrying a WindowType; TryShowRateUsWindowCommand dispatches it with a RateUs instance.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements(typeof(StrangeSignalBinder))]
    public class WindowRequestSignal : Signal<WindowType>
    {
    }
}
