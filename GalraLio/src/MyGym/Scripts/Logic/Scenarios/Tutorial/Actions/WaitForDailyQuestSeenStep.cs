/*
 * Sends FinishEvent when the daily quest seen signal arrives, whatever quest it carries.
 * Subscription and FinishEvent come from WaitForSignalStep.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.DailyQuest;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class WaitForDailyQuestSeenStep : WaitForSignalStep<QuestSeen<DailyQuest, DailyQuestData>, DailyQuest>
    {
        protected override void OnSignal(DailyQuest k)
        {
            Fsm.Event(FinishEvent);
        }
    }
}
