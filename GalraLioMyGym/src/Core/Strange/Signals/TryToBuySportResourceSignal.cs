/*
 * Signal carrying a SportResourcesShopItemViewModel from the UI windows, tagged Implements with
 * StrangeSignalBinder.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.Windows;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements(typeof(StrangeSignalBinder))]
    public class TryToBuySportResourceSignal : Signal<SportResourcesShopItemViewModel> { }
}
