using GalraLio.MyGym.Data.Quests.SportQuest;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    /// <summary>
    /// The sport time quest: its data (rewards, new-quest timer) and its objectives, both null
    /// until a quest is rolled.
    /// </summary>
    [SaveComponent("TimeQuestPersistentData")]
    public class TimeQuestSaveModel : IComponentSave
    {
        public SportTimeQuestData questsData;
        public SportObjectiveData[] objectivesData;
    }
}
