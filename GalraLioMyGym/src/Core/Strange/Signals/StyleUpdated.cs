/*
 * Parameterless StrangeIoC signal for style updates, marked [Implements].
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class StyleUpdated : Signal
    {
    }
}
