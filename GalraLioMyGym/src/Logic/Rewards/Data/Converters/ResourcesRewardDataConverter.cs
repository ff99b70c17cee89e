/*
 * Maps between a ResourcesReward and ResourcesRewardData, storing the resource as its id string
 * and turning the id back into a storable type on the way back. Amount, spending info and the
 * force flag are copied unchanged.
 */
using GalraLio.MyGym.Logic.Rewards.Data;
using GalraLio.MyGym.Logic.Rewards.Data.Types;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Rewards.Data.Converters
{
    [RegisterRewardDataConverter]
    public sealed class ResourcesRewardDataConverter : RewardDataConverter<ResourcesReward, ResourcesRewardData>
    {
        protected override ResourcesRewardData CreateData(ResourcesReward reward)
        {
            // A reward with no Resource yields data whose TypeId is null, through the
            // null-conditional access.
            return new ResourcesRewardData(reward.Resource?.Id, reward.Amount, reward.Info, reward.Force);
        }

        protected override ResourcesReward CreateObject(ResourcesRewardData rewardData)
        {
            // The storable object is rebuilt from the stored id string by Storable.AsStorableType.
            var storable = Storable.AsStorableType(rewardData.TypeId);
            return new ResourcesReward(storable, rewardData.Amount, rewardData.Info, rewardData.Force);
        }
    }
}
