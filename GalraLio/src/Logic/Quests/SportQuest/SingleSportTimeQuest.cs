/*
 * A sport time quest that, when claimed after completion, starts a one-minute timer in its data
 * before the base claim runs.
 */
using Core.Timer;
using Data.Quests.SportQuest;

namespace Logic.Quests.SportQuest
{
    public class SingleSportTimeQuest : SportQuest<SportTimeQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData>
    {
        public SingleSportTimeQuest(SportTimeQuestData data)
        :base(data) { }

        public TimerFloat newQuestTimer { get { return data.newQuestTimer; } set { data.newQuestTimer = value; } }

        public override bool Claim()
        {
            // 60 seconds; a quest that is not completed keeps its existing timer.
            if (completed) data.newQuestTimer = new TimerFloat((float)System.TimeSpan.FromMinutes(1).TotalSeconds);
            return base.Claim();
        }
    }
}
