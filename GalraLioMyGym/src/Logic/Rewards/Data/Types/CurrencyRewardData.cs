/*
 * Data form of a currency reward: it keeps the currency, its spending info and whether it came
 * from an in-app purchase in readonly fields. Unlike the other reward data types, it passes no
 * amount to the base constructor.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Rewards.Data.Types
{
    public sealed class CurrencyRewardData : RewardData
    {
        public readonly ICurrency Currency;
        public readonly SpendingInfo SpendingInfo;
        public readonly bool IsInApp;

        public CurrencyRewardData(ICurrency currency, SpendingInfo spendingInfo, bool isInApp)
        {
            Currency = currency;
            IsInApp = isInApp;
            SpendingInfo = spendingInfo;
        }
    }
}
