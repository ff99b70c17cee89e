/*
 * Save component "JuiceQuests". It holds a list of juice quest data and a separate list of
 * objective data, each entry tagged with a juicer id. Both lists start empty.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.Quests.Juicer;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("JuiceQuests")]
    public class JuiceQuestsSaveModel : IComponentSave
    {
        /// <summary>
        /// Value type, so entries in questsObjectiveData are copied when read. Changing a read
        /// entry does not change the list until it is written back.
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
        public List<JuiceQuestObjectiveDataWrapper> questsObjectiveData = new List<JuiceQuestObjectiveDataWrapper>();
    }
}
