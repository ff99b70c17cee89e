/*
 * Converts in both directions between Reward objects and their RewardData form. Converters are
 * registered per reward and data type pair, and each Create method on a converter has a matching
 * CanConvert check.
 */
namespace GalraLio.MyGym.Logic.Rewards.Data
{
    public interface IRewardDataConverter
    {
        bool CanConvertData(Reward reward);
        RewardData CreateData(Reward reward);

        bool CanConvertObject(RewardData rewardData);
        Reward CreateObject(RewardData rewardData);
    }

    public interface IRewardDataFactory
    {
        void RegisterConverter<TReward, TRewardData>(RewardDataConverter<TReward, TRewardData> converter)
            where TReward : Reward where TRewardData : RewardData;

        Reward CreateReward(RewardData rewardData);
        RewardData CreateData(Reward reward);
    }
}
