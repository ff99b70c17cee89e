/*
 * Stores juice quest data and, separately, objective data tagged with the juicer it belongs to.
 * Both lists start empty.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.Quests.Juicer;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("JuiceQuests")]
    public class JuiceQuestsSaveModel : IComponentSave
    {
        /// <summary>
        /// Pairs a juicer id with one objective. Because it is a struct, reading an entry from the
        /// list gives a copy.
        /// </summary>
        public struct JuiceQuestObjectiveDataWrapper
        {
            public int juicerId;
            public JuiceQuestObjectiveData data;

            public JuiceQuestObjectiveDataWrapper(int juicerId, JuiceQuestObjectiveData data)
            {
                this.juicerId = juicerId;
                this.data = data;
            }
        } 
        public List<JuiceQuestData> questsData = new List<JuiceQuestData>();
        /// <summary>
        /// Nothing here links this list to questsData; entries are matched only through juicerId.
        /// </summary>
        public List<JuiceQuestObjectiveDataWrapper> questsObjectiveData = new List<JuiceQuestObjectiveDataWrapper>();
    }
}
