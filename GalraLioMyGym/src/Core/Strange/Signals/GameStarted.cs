/*
 * Signal carrying a single bool argument to listeners on dispatch.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class GameStarted : Signal<bool> { }
}
