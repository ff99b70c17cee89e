/*
 * Parameterless signal that triggers a new fetch of messages.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class RefreshMessages : Signal
    {
    }
}
