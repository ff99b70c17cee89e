/*
 * Tracks amounts per currency type. Add puts currency in, and CanSpend pairs with Spend for taking
 * it out.
 */
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    public interface IWallet
    {
        int GetAmountOf(CurrencyType type);
        void Add(ICurrency currency);
        bool CanSpend(ICurrency currency);
        void Spend(ICurrency currency);
    }
}
