/*
 * Saves the lane quest state: a first-enter flag, quest data, per-quest objective arrays, the
 * quest state with its timer, and a flag for the last progress accumulation.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent( "LaneQuestPersistentData" )]
    public class LaneQuestSaveModel : IComponentSave
    {
        /// <summary>
        /// The JSON key is this exact literal. Changing it stops existing saves from filling the
        /// field, which then stays true.
        /// </summary>
        [JsonProperty( PropertyName = "fisrtEnter" )]
        public bool firstEnter = true;

        public SportLaneQuestData[] questDatas;

        /// <summary>
        /// A jagged array, one row of objectives per entry; rows may differ in length.
        /// </summary>
        public SportObjectiveData[][] objectiveDatas;

        public SportLaneQuest.LaneQuestState questState;

        public TimerFloat questStateTimer;

        public bool isLastProgressAccumulationFailed;
    }
}
