/*
 * Signal carrying a single int argument to its listeners.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class NewDayStarted : Signal<int> { }
}
