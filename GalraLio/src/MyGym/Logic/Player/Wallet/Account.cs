/*
 * Holds the balance of one currency and a running total of what has been spent, and converts to
 * and from AccountSaveModel for saving. Add and Spend throw an exception for a currency of another
 * type, then dispatch AccountValueChanged with the new balance and a signed delta. Refresh
 * dispatches the current balance flagged as initialization. The injected signal must be set before
 * any of these calls.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    public class Account
    {
        [Inject] public AccountValueChanged AccountValueChanged { get; set; }

        public Account(CurrencyType currency, int amount)
        {
            Currency = currency;
            Amount = amount;
        }

        /// <summary>
        /// Restores the balance and spent total from a save; the other constructor leaves Spent at
        /// 0.
        /// </summary>
        public Account(AccountSaveModel save)
        {
            Currency = save.Type;
            Amount = save.Amount;
            Spent = save.Spent;
        }

        public CurrencyType Currency { get; private set; }
        public int Amount { get; private set; }
        public int Spent { get; private set; }

        public void Refresh()
        {
            AccountValueChanged.Dispatch(
                new AccountChangedArgs
                {
                    IsInitialization = true,
                    Value = Amount,
                    Type = Currency
                }
            );
        }

        public AccountSaveModel ToSave()
        {
            return new AccountSaveModel
            {
                Type = Currency,
                Amount = Amount,
                Spent = Spent
            };
        }

        public void Add(ICurrency currency)
        {
            if (currency.Type != Currency)
            {
                throw new System.Exception($"Can not add currency of type {currency.Type} to {Currency} account");
            }

            Amount += currency.Amount;

            AccountValueChanged.Dispatch(
                new AccountChangedArgs
                {
                    Value = Amount,
                    Type = Currency,
                    Delta = currency.Amount
                }
            );
        }

        public void Spend(ICurrency currency)
        {
            if (currency.Type != Currency)
            {
                throw new System.Exception($"Can not spend currency of type {currency.Type} from {Currency} account");
            }

            // The balance drops and the lifetime Spent total rises by the same amount, and the
            // delta is sent as a negative number.
            Amount -= currency.Amount;
            Spent += currency.Amount;

            AccountValueChanged.Dispatch(
                new AccountChangedArgs
                {
                    Value = Amount,
                    Type = Currency,
                    Delta = -currency.Amount
                }
            );
        }
    }
}
