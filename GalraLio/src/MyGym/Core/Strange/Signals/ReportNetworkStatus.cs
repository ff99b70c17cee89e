/*
 * Signal carrying a GenericNetworkStatus; the bank purchase command dispatches it for any non-OK
 * status.
 */
using GalraLio.MyGym.Core.Network;
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class ReportNetworkStatus : Signal<GenericNetworkStatus>
    {
    }
}
