/*
 * Stores the daily quest data list, which starts empty rather than null.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.Quests.DailyQuest;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent( "DailyQuests" )]
    public class DailyQuestsSaveModel : IComponentSave
    {
        public List<DailyQuestData> questsData = new List<DailyQuestData>();
    }
}
