/*
 * Data form of a StyleReward; its only value is the amount passed to the base class.
 */
namespace GalraLio.MyGym.Logic.Rewards.Data.Types
{
    public sealed class StyleRewardData : RewardData
    {
        public StyleRewardData(int amount) : base(amount)
        {
        }
    }
}
