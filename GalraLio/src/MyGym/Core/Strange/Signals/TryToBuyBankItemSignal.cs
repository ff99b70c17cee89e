/*
 * Strange signal carrying a BankShopItem, marked Implements for implicit binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class TryToBuyBankItemSignal : Signal<BankShopItem>
    {
    }
}
