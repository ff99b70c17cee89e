/*
 * Contravariant over the quest logic type, it takes the accumulated quest rewards and returns
 * them, changed where needed.
 */
using GalraLio.MyGym.Logic.Quests.Base;

namespace GalraLio.MyGym.Logic.Quests.Visitor
{
	public interface IQuestRewardModifier<in TQuestLogic> where TQuestLogic : IBaseQuestLogicTime
	{
		QuestRewards ApplyChangeIfNecessaryTo(TQuestLogic visitorQuestLogic, Base.QuestRewards accumulatedResult);
	}
}
