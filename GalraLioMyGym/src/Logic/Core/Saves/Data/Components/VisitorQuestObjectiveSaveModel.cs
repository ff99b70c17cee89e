/*
 * Saved state of one visitor quest objective. It adds to the shared iteration counts the exercise
 * and exercise type, the accumulated experience and coin rewards, an equipment upgrade level, the
 * reward type and a visitor quest type. All are filled by deserialization through private setters.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Quests.Base;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class VisitorQuestObjectiveSaveModel : QuestObjectiveSaveModel
    {
        [JsonProperty("exercise")]
        public Exercise Exercise { get; private set; }

        [JsonProperty("accumulatedExperienceReward")]
        public int AccumulatedExperienceReward { get; private set; }

        [JsonProperty("accumulatedCoinsReward")]
        public int AccumulatedCoinsReward { get; private set; }

        [JsonProperty("equipmentUpgradeLevel")]
        public int EquipmentUpgradeLevel { get; private set; }

        [JsonProperty("rewardType")]
        public QuestRewardType RewardType { get; private set; }

        [JsonProperty("exerciseType")]
        public ExerciseType ExerciseType { get; private set; }

        /// <summary>
        /// This "type" key holds a VisitorQuestType, unlike the QuestType that QuestSaveModel
        /// stores under the same key name.
        /// </summary>
        [JsonProperty("type")]
        public VisitorQuestType Type { get; private set; }
    }
}
