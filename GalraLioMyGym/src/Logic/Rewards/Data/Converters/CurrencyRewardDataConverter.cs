/*
 * Maps between a CurrencyReward and its CurrencyRewardData form in both directions, copying the
 * currency, spending info and in-app flag unchanged. The attribute lets RewardDataFactory find and
 * create it when the factory is constructed.
 */
using GalraLio.MyGym.Logic.Rewards.Data;
using GalraLio.MyGym.Logic.Rewards.Data.Types;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.Rewards.Data.Converters
{
    [RegisterRewardDataConverter]
    public sealed class CurrencyRewardDataConverter : RewardDataConverter<CurrencyReward, CurrencyRewardData>
    {
        protected override CurrencyRewardData CreateData(CurrencyReward reward)
        {
            return new CurrencyRewardData(reward.Currency, reward.SpendingInfo, reward.IsInApp);
        }

        protected override CurrencyReward CreateObject(CurrencyRewardData rewardData)
        {
            return new CurrencyReward(rewardData.Currency, rewardData.SpendingInfo, rewardData.IsInApp);
        }
    }
}
