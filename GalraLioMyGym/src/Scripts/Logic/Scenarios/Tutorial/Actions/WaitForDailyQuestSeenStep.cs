/*
 * Sends FinishEvent when a QuestSeen signal arrives for any daily quest; the quest passed in is
 * not checked.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.DailyQuest;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    /// <summary>
    /// [PlayMaker actions]
    /// </summary>
    public class WaitForDailyQuestSeenStep : WaitForSignalStep<QuestSeen<DailyQuest, DailyQuestData>, DailyQuest>
    {
        protected override void OnSignal(DailyQuest k)
        {
            Fsm.Event(FinishEvent);
        }
    }
}
