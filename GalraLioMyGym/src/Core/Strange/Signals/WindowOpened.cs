/*
 * Signal carrying a WindowType argument, tagged Implements with StrangeSignalBinder.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements(typeof(StrangeSignalBinder))]
    public class WindowOpened : Signal<WindowType>
    {
    }
}
