/*
 * Adds a restart timer to a single-objective sport quest; claiming a completed quest resets that
 * timer to a fresh TimerFloat of 60 and then runs the normal claim.
 */
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Quests.SportQuest;

namespace GalraLio.MyGym.Logic.Quests.SportQuest
{
    public class SingleSportTimeQuest :
        SportQuest<SportTimeQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData>
    {
        public SingleSportTimeQuest(SportTimeQuestData data) : base(data)
        {
        }

        public TimerFloat newQuestTimer
        {
            get { return data.newQuestTimer; }
            set { data.newQuestTimer = value; }
        }

        public override bool Claim()
        {
            if (Completed)
            {
                // The timer is reset before base.Claim runs, whatever that call returns.
                data.newQuestTimer = new TimerFloat(60);
            }

            return base.Claim();
        }
    }
}
