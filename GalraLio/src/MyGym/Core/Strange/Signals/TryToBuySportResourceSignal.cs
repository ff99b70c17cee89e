/*
 * Strange signal carrying a SportResourcesShopItemViewModel, marked Implements for implicit
 * binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.View.UI.Windows;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class TryToBuySportResourceSignal : Signal<SportResourcesShopItemViewModel>
    {
    }
}
