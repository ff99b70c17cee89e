/*
 * Grants rewards, one or many, either as bare Reward values or as RewardOptions.
 */
namespace GalraLio.MyGym.Logic.Rewards
{
	public interface IRewarder
	{
		void GiveReward(Reward reward);
		void GiveReward(RewardOptions rewardOptions);
		void GiveRewards(params Reward[] reward);
		void GiveRewards(System.Collections.Generic.List<RewardOptions> reward);
	}
}
