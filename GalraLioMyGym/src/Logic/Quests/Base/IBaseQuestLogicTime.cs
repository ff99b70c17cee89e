/*
 * A single UpdateTime hook for time-driven quest logic; IQuestRewardModifier requires its type
 * argument to implement it.
 */
namespace GalraLio.MyGym.Logic.Quests.Base
{
    public interface IBaseQuestLogicTime
    {
        void UpdateTime();
    }
}
