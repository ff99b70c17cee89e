/*
 * Base for saved quest objectives. It keeps iterations done and the goal, both settable only
 * through deserialization.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Quests.Juicer;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public abstract class QuestObjectiveSaveModel
    {
        protected QuestObjectiveSaveModel() { }

        /// <summary>
        /// The private setter is reachable by Newtonsoft only because of JsonProperty.
        /// </summary>
        [JsonProperty("iterationsDone")]
        public int IterationsDone { get; private set; }

        [JsonProperty("iterationsGoal")]
        public int IterationsGoal { get; private set; }
    }
}
