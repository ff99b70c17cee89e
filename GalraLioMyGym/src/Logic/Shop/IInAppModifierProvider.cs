/*
 * Given a bank item and its current currency rewards, returns a list of modifier currencies.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop
{
    public interface IInAppModifierProvider
    {
        List<ICurrency> GetModifierCurrency(BankShopItem item, List<ICurrency> currentRewards);
    }
}
