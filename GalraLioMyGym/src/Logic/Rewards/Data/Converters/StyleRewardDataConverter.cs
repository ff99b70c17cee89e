/*
 * Maps between a StyleReward and StyleRewardData in both directions by copying only the amount.
 * The attribute lets RewardDataFactory find and create it when the factory is constructed, like
 * the other reward converters.
 */
using GalraLio.MyGym.Logic.Rewards.Data;
using GalraLio.MyGym.Logic.Rewards.Data.Types;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.Rewards.Data.Converters
{
    [RegisterRewardDataConverter]
    public sealed class StyleRewardDataConverter : RewardDataConverter<StyleReward, StyleRewardData>
    {
        protected override StyleRewardData CreateData(StyleReward reward)
        {
            return new StyleRewardData(reward.Amount);
        }

        protected override StyleReward CreateObject(StyleRewardData rewardData)
        {
            return new StyleReward(rewardData.Amount);
        }
    }
}
