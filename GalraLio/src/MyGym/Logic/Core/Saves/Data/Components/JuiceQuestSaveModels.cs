/*
 * Gives juice quests their saved shapes. A quest adds a juicer id to the shared quest fields. A
 * summary pairs a juicer id with objective data. An objective adds an amount and a juice resource
 * id.
 */
using Newtonsoft.Json;

using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Quests.Juicer;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class JuiceQuestSaveModel : QuestSaveModel
    {
        /// <summary>
        /// The setter is private, so only deserialization fills this value. Other code can only
        /// read it.
        /// </summary>
        [JsonProperty("juicerId")]
        public int JuicerId { get; private set; }
    }

    public class JuiceQuestSummary
    {
        [JsonProperty("juicerId")]
        public int JuicerId { get; private set; }

        [JsonProperty("data")]
        public JuiceQuestObjectiveSaveModel Data { get; private set; }
    }

    /// <summary>
    /// Inherits iterationsDone and iterationsGoal, then adds how much juice and which juice the
    /// objective needs.
    /// </summary>
    public class JuiceQuestObjectiveSaveModel : QuestObjectiveSaveModel
    {
        [JsonProperty("amount")]
        public int Amount { get; set; }

        [JsonProperty("juiceId")]
        public ResourceType JuiceId { get; set; }
    }
}
