/*
 * Keeps one account per currency and creates an account at zero the first time a currency is added
 * or spent. It schedules a save after each change. Balances are read with GetAmountOf, which
 * reports 0 for a currency with no account. As a persistent component it rebuilds accounts from
 * WalletSaveModel in Deserialize and writes them back in Serialize. After loading it calls Refresh
 * on each account, so listeners receive the loaded balances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using UnityEngine.Assertions;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    public class Wallet : LogicComponent, IWallet, IPersistent<WalletSaveModel>
    {
        public Priority LoadPriority => Priority.Simple;

        [Inject] public IAccountFactory AccountFactory { get; set; }

        /// <summary>
        /// Keyed by currency type, so there is at most one account per type; this class never
        /// removes an account.
        /// </summary>
        private readonly IDictionary<CurrencyType, Account> accounts =
            new Dictionary<CurrencyType, Account>();

        public int GetAmountOf(CurrencyType type)
        {
            Account account = GetAccount(type);
            return (account != null) ? account.Amount : 0;
        }

        public Account GetAccount(CurrencyType currency)
        {
            if (accounts.TryGetValue(currency, out Account account))
            {
                return account;
            }

            return null;
        }

        public void Add(ICurrency currency)
        {
            // Adding to a currency with no account first creates and registers an empty account.
            Account account = CreateEmptyAccount(currency);
            account.Add(currency);
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        private Account CreateEmptyAccount(ICurrency currency)
        {
            Account account = GetAccount(currency.Type);
            if (account == null)
            {
                account = AccountFactory.Create(currency.Type, amount: 0);
                accounts[currency.Type] = account;
            }

            return account;
        }

        public bool CanSpend(ICurrency currency)
        {
            return GetAmountOf(currency.Type) >= currency.Amount;
        }

        public void Spend(ICurrency currency)
        {
            Account account = GetAccount(currency.Type);
            if (account == null)
            {
                account = CreateEmptyAccount(currency);
            }

            // The check runs after the empty account is created, so even a refused spend of an
            // unseen currency leaves a zero account registered. Example: balance 5, spending 8
            // throws and nothing is deducted.
            if (!CanSpend(currency))
            {
                throw new Exception($"Can not spend {currency} of {currency.Type}!");
            }

            account.Spend(currency);
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        public void OnPreLoad()
        {
        }

        /// <summary>
        /// Runs whether or not loading succeeded, and dispatches each account's state as an
        /// initialization event.
        /// </summary>
        public void OnLoaded(bool success)
        {
            foreach (Account account in accounts.Values)
            {
                account.Refresh();
            }
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
        }

        public void OnLoadSkipped()
        {
        }

        public void InitDefaultData()
        {
        }

        public WalletSaveModel Serialize()
        {
            return new WalletSaveModel()
            {
                Accounts = accounts.Values.Select(account => account.ToSave()).ToList()
            };
        }

        public bool Deserialize(WalletSaveModel save)
        {
            // Entries of type None are skipped, and a later entry of the same type replaces an
            // earlier one; accounts of other types already in the dictionary are kept.
            foreach (var accountSave in save.Accounts.Where(a => a.Type != CurrencyType.None))
            {
                var account = AccountFactory.Create(accountSave);
                accounts[accountSave.Type] = account;
            }

            return true;
        }
    }
}
