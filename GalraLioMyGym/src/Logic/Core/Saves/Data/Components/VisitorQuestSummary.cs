/*
 * Pairs a visitor id with that visitor's objective state. Both are filled only through
 * deserialization.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class VisitorQuestSummary
    {
        [JsonProperty("visitorId")]
        public int VisitorId { get; private set; }

        [JsonProperty("data")]
        public VisitorQuestObjectiveSaveModel Data { get; private set; }
    }
}
