/*
 * Grants a currency to the wallet and reports it. Coin rewards that are not in-app raise the
 * EarnCoins static event with the amount. A money analytics event is sent only when MoneyInfo was
 * supplied.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;

namespace GalraLio.MyGym.Logic.Rewards.Types
{
    public class CurrencyReward : Reward
    {
        private readonly ICurrency currency;
        private readonly MoneyInfo moneyInfo;
        private readonly bool isInApp;

        /// <summary>
        /// Amount is read from the currency when the reward is built, so currency must not be null.
        /// </summary>
        public CurrencyReward(ICurrency currency, MoneyInfo moneyInfo = null, bool isInApp = false) : base(currency.Amount)
        {
            this.currency = currency;
            this.moneyInfo = moneyInfo;
            this.isInApp = isInApp;
        }

        [Inject]
        public IWallet Wallet { get; set; }

        public override RewardType Type => RewardType.Currency;

        public CurrencyType CurrencyType => currency.Type;

        protected override void GiveInternal()
        {
            Wallet.Add(currency);
            // In-app coins are left out of EarnCoins, and other currency types never raise it.
            if (isInApp == false && CurrencyType == CurrencyType.Coins)
            {
                StaticEvent<global::GalraLio.MyGym.Logic.Achievements.EarnCoins.Delegate, int>.Send(Amount);
            }
            if (moneyInfo != null)
            {
                Analytics.AddMoneyEvent(CurrencyType.ToString(), Amount, moneyInfo, isInApp);
            }
        }
    }
}
