/*
 * Signal with no argument, tagged Implements with StrangeSignalBinder for binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements(typeof(StrangeSignalBinder))]
    public class WindowHideRequest : Signal { }
}
