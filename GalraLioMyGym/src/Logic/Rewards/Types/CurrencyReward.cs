/*
 * Reward that adds its currency to the injected wallet. For a non in-app coin reward it also sends
 * the EarnCoins static event with the amount. When spending info is present, it dispatches
 * UserGainedSomething with the currency type name, the amount, that info and the in-app flag.
 */
using System;
using JetBrains.Annotations;
using DG.Tweening;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using UnityEngine;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Rewards.Types
{
    public class CurrencyReward : Reward
    {
        [Inject]
        public IWallet Wallet { get; set; }

        [Inject]
        public UserGainedSomething UserGainedSomething { get; set; }

        public readonly ICurrency Currency;
        public readonly SpendingInfo SpendingInfo;
        public readonly bool IsInApp;

        public override RewardType Type
        {
            get
            {
                return RewardType.Currency;
            }
        }

        public CurrencyType CurrencyType
        {
            get
            {
                return Currency.Type;
            }
        }

        protected override void GiveInternal()
        {
            Wallet.Add(Currency);

            if (!IsInApp)
			{
                if (CurrencyType == CurrencyType.Coins)
				{
                    StaticEvent<GalraLio.MyGym.Logic.Achievements.EarnCoins.Delegate, int>.Send(Amount);
                }
            }

            if (SpendingInfo != null)
            {
                // The enum's ToString gives the member name, for example "Coins".
                UserGainedSomething.Dispatch(CurrencyType.ToString(), Amount, SpendingInfo, IsInApp);
            }
        }

        /// <summary>
        /// The base amount is the currency's Amount, or 0 when the currency is null. Currency keeps
        /// whatever was passed, including null.
        /// </summary>
        public CurrencyReward([CanBeNull]ICurrency currency, SpendingInfo spendingInfo = null, bool isInApp = false) : base(currency != null ? currency.Amount : 0)
        {
            Currency = currency;
            SpendingInfo = spendingInfo;
            IsInApp = isInApp;
        }
    }
}
