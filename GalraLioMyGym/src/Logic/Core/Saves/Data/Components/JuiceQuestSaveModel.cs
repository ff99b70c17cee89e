/*
 * Juice quest state that adds a juicer id; JsonProperty lets deserialization fill the private
 * setter.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class JuiceQuestSaveModel : QuestSaveModel
    {
        [JsonProperty("juicerId")]
        public int JuicerId { get; private set; }
    }
}
