/*
 * Quest reward contracts: one exposes a player reward, and the other lets reward items check
 * compatibility and combine.
 */
namespace GalraLio.MyGym.Logic.Quests.Base
{
	public interface IHasPlayerReward
	{
		Rewards.Reward PlayerReward { get; }
	}

	public interface IQuestRewardItem
	{
		bool MayBeCombinedWith(IQuestRewardItem another);
		IQuestRewardItem CombineWith(IQuestRewardItem another);
	}
}
