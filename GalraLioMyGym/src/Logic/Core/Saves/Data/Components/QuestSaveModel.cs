/*
 * Base for saved quest state. It holds the claimed and new flags, quest type and iterations done,
 * filled by deserialization through private setters.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Quests;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    /// <summary>
    /// IsReference makes Json.NET write an $id for each instance and a $ref for repeats. An object
    /// reached twice in the graph is then stored once.
    /// </summary>
    [JsonObject(IsReference = true)]
    public abstract class QuestSaveModel
    {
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
