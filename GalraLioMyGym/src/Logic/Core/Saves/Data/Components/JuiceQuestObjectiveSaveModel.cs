/*
 * Juice quest objective state: the shared iteration counters plus an "amount" value.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class JuiceQuestObjectiveSaveModel : QuestObjectiveSaveModel
    {
        [JsonProperty("amount")]
        public int Amount { get; set; }
    }
}
