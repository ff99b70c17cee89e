/*
 * Signal carrying an EstateShopItem, marked Implements with StrangeSignalBinder for binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements(typeof(StrangeSignalBinder))]
    public class TryToBuyDecorOrEquipSignal : Signal<EstateShopItem> { }
}
