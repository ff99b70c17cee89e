/*
 * Payload of AccountValueChanged: currency, new balance, signed change, and an initial-refresh
 * flag set by Account.Refresh.
 */
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
#pragma warning disable 1591
    public class AccountChangedArgs
    {
        public bool IsInitialization { get; set; }
        public CurrencyType Type { get; set; }
        public int Value { get; set; }
        public int Delta { get; set; }
    }
}
