/*
 * Notification signal with no payload for its listeners.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class GameModeContextRemoved : Signal
    { }
}
