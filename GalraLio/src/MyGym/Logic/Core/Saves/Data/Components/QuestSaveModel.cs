/*
 * Base for saved quests. It holds the claimed flag, quest type, iterations done and the new flag,
 * all read-only outside deserialization.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Quests;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    /// <summary>
    /// IsReference makes Newtonsoft write an $id for each instance and a $ref wherever the same
    /// instance appears again.
    /// </summary>
    [JsonObject(IsReference = true)]
    public abstract class QuestSaveModel
    {
        protected QuestSaveModel() { }

        [JsonProperty("claimed")]
        public bool Claimed { get; private set; }

        [JsonProperty("type")]
        public QuestType Type { get; private set; }

        [JsonProperty("iterationsDone")]
        public int IterationsDone { get; private set; }

        [JsonProperty("isNew")]
        public bool IsNew { get; private set; }
    }
}
