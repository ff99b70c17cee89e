/*
 * Strange signal carrying an EstateShopItem, marked Implements for implicit binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class TryToBuySportEquipSignal : Signal<EstateShopItem>
    {
    }
}
