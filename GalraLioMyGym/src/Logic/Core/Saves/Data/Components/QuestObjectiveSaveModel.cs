/*
 * Base for quest objective saves, holding done and goal iteration counts that deserialization
 * fills through private setters.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public abstract class QuestObjectiveSaveModel
    {
        [JsonProperty("iterationsDone")]
        public int IterationsDone { get; private set; }

        [JsonProperty("iterationsGoal")]
        public int IterationsGoal { get; private set; }
    }
}
