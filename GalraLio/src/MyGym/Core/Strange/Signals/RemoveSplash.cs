/*
 * A signal with no payload, dispatched when an error dialog about another player's gym is closed.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class RemoveSplash : Signal
    {
    }
}
