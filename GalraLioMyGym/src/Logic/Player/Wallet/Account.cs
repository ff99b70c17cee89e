/*
 * Holds the balance and lifetime spending of one currency, and announces each change through the
 * injected AccountValueChanged signal. An account is built either fresh from a currency and
 * starting amount, or from its saved model. ToSave turns it back into that model, so Amount and
 * Spent survive a save round trip. The signal property is filled by injection after construction,
 * so Refresh, Add and Spend need that injection to have happened first.
 */
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using UnityEngine.Assertions;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    public class Account
    {
        [Inject] public AccountValueChanged AccountValueChanged { get; set; }
        
        public CurrencyType Currency { get; private set; }
        public int Amount { get; private set; }
        public int Spent { get; private set; }

        /// <summary>
        /// A fresh account starts with Spent at 0.
        /// </summary>
        public Account(CurrencyType currency, int amount)
        {
            Currency = currency;
            Amount = amount;
        }

        public Account(AccountSaveModel save)
        {
            Currency = save.Type;
            Amount = save.Amount;
            Spent = save.Spent;
        }

        /// <summary>
        /// Re-announces the current state with IsInitialization set and Delta left at 0, so
        /// listeners can tell a load-time sync from a real change.
        /// </summary>
        public void Refresh()
        {
            AccountValueChanged.Dispatch(new AccountChangedArgs()
            {
                IsInitialization = true,
                Value = Amount,
                Type = Currency,
                TotalSpent = Spent
            });
        }

        public AccountSaveModel ToSave()
        {
            return new AccountSaveModel()
            {
                Type = Currency,
                Amount = Amount,
                Spent = Spent
            };
        }

        public void Add(ICurrency currency)
        {
            // An account accepts only its own currency type; a mismatch throws before any state
            // changes.
            if (currency.Type != Currency)
            {
                throw new Exception($"Can not add currency of type {currency.Type} to {Currency} account");
            }

            Amount += currency.Amount;

            AccountValueChanged.Dispatch(new AccountChangedArgs()
            {
                Value = Amount,
                Type = Currency,
                Delta = currency.Amount,
                TotalSpent = Spent
            });
        }

        public void Spend(ICurrency currency)
        {
            if (currency.Type != Currency)
            {
                throw new Exception($"Can not spend currency of type {currency.Type} from {Currency} account");
            }

            // Amount is lowered without a balance check here; Wallet.Spend checks CanSpend before
            // calling. Example: Amount 50 and Spent 10, spending 30, gives Amount 20, Spent 40 and
            // Delta -30.
            Amount -= currency.Amount;
            Spent += currency.Amount;

            AccountValueChanged.Dispatch(new AccountChangedArgs()
            {
                Value = Amount,
                Type = Currency,
                Delta = -currency.Amount,
                TotalSpent = Spent
            });
        }
    }
}
