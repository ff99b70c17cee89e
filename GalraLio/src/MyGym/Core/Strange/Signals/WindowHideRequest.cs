/*
 * Parameterless signal that purchase commands dispatch after a successful confirmation.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class WindowHideRequest : Signal
    {
    }
}
