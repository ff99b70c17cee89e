/*
 * Sport lane quest states: tutorial, progress accumulation, and waiting for new quests.
 */
namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest
{
    public enum LaneQuestState
    {
        Tutorial,
        ProgressAccumulation,
        WaitForNewQuests
    }
}
