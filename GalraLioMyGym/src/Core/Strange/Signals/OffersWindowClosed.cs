/*
 * Signal with no argument whose first dispatch releases a waiting CheckForAvailableOffersCommand.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements(typeof(StrangeSignalBinder))]
    public class OffersWindowClosed : Signal { }
}
