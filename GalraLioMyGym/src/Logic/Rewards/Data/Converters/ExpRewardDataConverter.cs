/*
 * Maps between an ExpReward and ExpRewardData in both directions by copying only the amount. The
 * attribute lets RewardDataFactory find and create it when the factory is constructed.
 */
using GalraLio.MyGym.Logic.Rewards.Data;
using GalraLio.MyGym.Logic.Rewards.Data.Types;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.Rewards.Data.Converters
{
    [RegisterRewardDataConverter]
    public sealed class ExpRewardDataConverter : RewardDataConverter<ExpReward, ExpRewardData>
    {
        protected override ExpRewardData CreateData(ExpReward reward)
        {
            return new ExpRewardData(reward.Amount);
        }

        protected override ExpReward CreateObject(ExpRewardData rewardData)
        {
            return new ExpReward(rewardData.Amount);
        }
    }
}
