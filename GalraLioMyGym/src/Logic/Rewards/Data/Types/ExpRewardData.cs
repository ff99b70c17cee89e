/*
 * Data form of an ExpReward; its only value is the amount passed to the base class.
 */
namespace GalraLio.MyGym.Logic.Rewards.Data.Types
{
    public sealed class ExpRewardData : RewardData
    {
        public ExpRewardData(int amount) : base(amount)
        {
        }
    }
}
