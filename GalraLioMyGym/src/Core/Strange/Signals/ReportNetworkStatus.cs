/*
 * Signal carrying a GenericNetworkStatus, marked Implements with StrangeSignalBinder for binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Network;

namespace GalraLio.MyGym.Core.Strange.Signals {
	[Implements(typeof(StrangeSignalBinder))]
	public class ReportNetworkStatus : Signal<GenericNetworkStatus> {}
}
