/*
 * Visitor quest state that adds the visitor id to the shared quest fields.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class VisitorQuestSaveModel : QuestSaveModel
    {
        [JsonProperty("visitorId")]
        public int VisitorId { get; private set; }
    }
}
