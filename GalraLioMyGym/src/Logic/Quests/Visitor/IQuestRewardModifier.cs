/*
 * Takes a time-driven quest logic and the rewards accumulated so far, and returns a QuestRewards
 * result of the same type.
 */
using GalraLio.MyGym.Logic.Quests.Base;

namespace GalraLio.MyGym.Logic.Quests.Visitor
{
    public interface IQuestRewardModifier<TQuestLogic> where TQuestLogic : IBaseQuestLogicTime
    {
        QuestRewards ApplyChangeIfNecessaryTo(TQuestLogic visitorQuestLogic, QuestRewards accumulatedResult);
    }
}
