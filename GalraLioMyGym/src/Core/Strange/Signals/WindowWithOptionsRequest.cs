/*
 * Signal carrying a WindowType with IWindowOptions; the offers and news commands dispatch it to
 * open their windows.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements(typeof(StrangeSignalBinder))]
    public class WindowWithOptionsRequest : Signal<WindowType, IWindowOptions> { }
}
