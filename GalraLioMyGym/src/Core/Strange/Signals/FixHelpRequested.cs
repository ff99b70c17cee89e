/*
 * Signal passing a single int value to each registered listener.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class FixHelpRequested : Signal<int> { }
}
