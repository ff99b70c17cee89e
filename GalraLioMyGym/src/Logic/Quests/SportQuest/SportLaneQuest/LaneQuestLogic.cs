/*
 * Holds one lane quest's runtime state on top of QuestScope: the current LaneQuestState and that
 * state's timer, a flag for whether the last progress accumulation failed, and the quest count as
 * a float.
 */
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest
{
    public class LaneQuestLogic : QuestScope<SingleSportLaneQuest, SportLaneQuestData>
    {
        public LaneQuestState State { get; set; }
        public TimerFloat CurrentStateTimer { get; set; }
        public bool IsLastProgressAccumulationFailed { get; set; }
        public float QuestsCount => quests.Count;
    }
}
