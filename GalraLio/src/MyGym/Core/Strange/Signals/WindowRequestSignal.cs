/*
 * Strange signal carrying a WindowTypes value, marked Implements for implicit binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class WindowRequestSignal : Signal<WindowTypes>
    {
    }
}
