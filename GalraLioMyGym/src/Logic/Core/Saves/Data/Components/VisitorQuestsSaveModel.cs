/*
 * Save component "VisitorQuests". It holds a list of visitor quest data and a separate list of
 * objective data, each entry tagged with a visitor id. Both lists start empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.Visitor;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("VisitorQuests")]
    public class VisitorQuestsSaveModel : IComponentSave
    {
        /// <summary>
        /// Value type, so reading an entry from questsObjectiveData yields a copy. Edits must be
        /// written back into the list to persist.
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
        public List<VisitorQuestObjectiveDataWrapper> questsObjectiveData = new List<VisitorQuestObjectiveDataWrapper>();
    }
}
