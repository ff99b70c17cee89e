/*
 * Pairs a juicer id with that juicer's objective state. Both setters are private, so values arrive
 * through deserialization.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class JuiceQuestSummary
    {
        [JsonProperty("juicerId")]
        public int JuicerId { get; private set; }

        [JsonProperty("data")]
        public JuiceQuestObjectiveSaveModel Data { get; private set; }
    }
}
