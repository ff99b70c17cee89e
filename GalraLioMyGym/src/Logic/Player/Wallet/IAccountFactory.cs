/*
 * Builds an Account either from its save model or from a currency type and an amount.
 */
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    public interface IAccountFactory
    {
        Account Create(AccountSaveModel saveModel);
        Account Create(CurrencyType currency, int amount);
    }
}
