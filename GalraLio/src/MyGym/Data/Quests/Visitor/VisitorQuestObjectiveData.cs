/*
 * Objective of a visitor quest: the objective kind, exercise details, reward kind and accumulated
 * experience and coin rewards.
 */
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Quests.Base;

namespace GalraLio.MyGym.Data.Quests.Visitor
{
	//----------------------------------------------------------------------------------------------------
	public class VisitorQuestObjectiveData : BaseQuestObjectiveData
	{
		/// <summary>
		/// Starts as None until the objective kind is set.
		/// </summary>
		public VisitorQuestType type = VisitorQuestType.None;
		public ExerciseType exerciseType;
		public Exercise exercise;
		public QuestRewardType rewardType;
		public int equipmentUpgradeLevel;
		public int accumulatedExperienceReward;
		public int accumulatedCoinsReward;
    }
}
