/*
 * Payload of the account-change signal: the new balance, the signed change, lifetime spending, and
 * whether it is a load-time refresh.
 */
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    public class AccountChangedArgs
    {
        public bool IsInitialization { get; set; }
        public CurrencyType Type { get; set; }
        public int Value { get; set; }
        public int Delta { get; set; }
        public int TotalSpent { get; set; }
    }
}
