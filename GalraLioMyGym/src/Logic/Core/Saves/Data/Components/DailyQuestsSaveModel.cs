/*
 * Save component "DailyQuests". It holds the list of daily quest data and a double per daily quest
 * type named lastClaimed. Both start empty, not null.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.Quests.DailyQuest;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("DailyQuests")]
    public class DailyQuestsSaveModel : IComponentSave
    {
        public List<DailyQuestData> questsData = new List<DailyQuestData>();
        public Dictionary<DailyQuestType, double> lastClaimed = new Dictionary<DailyQuestType, double>();
    }
}
