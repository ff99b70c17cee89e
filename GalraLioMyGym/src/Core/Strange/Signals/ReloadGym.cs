/*
 * Notification signal carrying no payload to its listeners.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class ReloadGym : Signal
    {
    }
}
