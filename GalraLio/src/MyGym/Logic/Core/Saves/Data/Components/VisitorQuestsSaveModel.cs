/*
 * Stores visitor quest data and, separately, objective data tagged with its visitor id. Both lists
 * start empty.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.Quests.Visitor;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("VisitorQuests")]
    public class VisitorQuestsSaveModel : IComponentSave
    {
        /// <summary>
        /// Pairs a visitor id with one objective. As a struct, each list read returns a copy.
        /// </summary>
        public struct VisitorQuestObjectiveDataWrapper
        {
            public int visitorId;
            public VisitorQuestObjectiveData data;

            public VisitorQuestObjectiveDataWrapper(int visitorId, VisitorQuestObjectiveData data)
            {
                this.visitorId = visitorId;
                this.data = data;
            }
        } 
        public List<VisitorQuestData> questsData = new List<VisitorQuestData>();
        /// <summary>
        /// Entries match quests only through visitorId; the list order is not tied to questsData.
        /// </summary>
        public List<VisitorQuestObjectiveDataWrapper> questsObjectiveData = new List<VisitorQuestObjectiveDataWrapper>();
    }
}
