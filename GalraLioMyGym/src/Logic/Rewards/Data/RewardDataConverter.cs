/*
 * Converts between one Reward subclass and its RewardData subclass. The public untyped methods
 * test the type with is and forward to typed abstract overloads through as-casts. Callers should
 * check CanConvertData or CanConvertObject first, because a mismatched argument reaches the typed
 * overload as null.
 */
namespace GalraLio.MyGym.Logic.Rewards.Data
{
    public abstract class RewardDataConverter<TReward, TRewardData> : IRewardDataConverter
        where TReward : Reward
        where TRewardData : RewardData
    {
        protected abstract TRewardData CreateData(TReward reward);

        protected abstract TReward CreateObject(TRewardData rewardData);
        
        public bool CanConvertData(Reward reward)
        {
            return reward is TReward;
        }

        public RewardData CreateData(Reward reward)
        {
            return CreateData(reward as TReward);
        }

        public bool CanConvertObject(RewardData rewardData)
        {
            return rewardData is TRewardData;
        }

        public Reward CreateObject(RewardData rewardData)
        {
            return CreateObject(rewardData as TRewardData);
        }
    }
}
