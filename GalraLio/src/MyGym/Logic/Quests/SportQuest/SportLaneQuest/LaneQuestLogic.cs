/*
 * Lane quest scope over sport lane quest data that adds a lane state, a timer for that state and a
 * flag for the last progress accumulation, and reports its quest count as a float.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Activities;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.Base;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest
{
	public class LaneQuestLogic : QuestScope<SingleSportLaneQuest, SportLaneQuestData>
    {
        public LaneQuestState state;
        public TimerFloat currentStateTimer;
        internal bool isLastProgressAccumulationFailed;

        public float questsCount
		{
		    get { return quests.Count; }
		}
	}
}
