/*
 * Signal carrying a GenericNetworkStatus value to its listeners on dispatch.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Network;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class NetworkStatusChanged : Signal<GenericNetworkStatus>
    {
    }
}
