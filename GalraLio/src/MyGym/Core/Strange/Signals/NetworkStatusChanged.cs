/*
 * A strange signal whose dispatch passes one GenericNetworkStatus value to its listeners.
 */
using GalraLio.MyGym.Core.Network;

namespace GalraLio.MyGym.Core.Strange.Signals
{
  public class NetworkStatusChanged : strange.extensions.signal.impl.Signal<GenericNetworkStatus>
  {
  }
}
