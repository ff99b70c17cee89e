/*
 * Save component "LaneQuestPersistentData". It holds the lane quest data, a jagged array of
 * objective data, the current quest state with its timer, a first-enter flag and a
 * progress-accumulation failure flag.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("LaneQuestPersistentData")]
    public class LaneQuestSaveModel : IComponentSave
    {
        /// <summary>
        /// The JSON key is "fisrtEnter". Renaming it would stop earlier saved values from loading,
        /// and the field would then stay true.
        /// </summary>
        [JsonProperty(PropertyName = "fisrtEnter")]
        public bool firstEnter = true;

        public SportLaneQuestData[] questDatas;
        public SportObjectiveData[][] objectiveDatas;

        public Quests.SportQuest.SportLaneQuest.LaneQuestState questState;
        public TimerFloat                    questStateTimer;

        public bool isLastProgressAccumulationFailed;
    }
}
