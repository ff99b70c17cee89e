/*
 * Defines saved shapes for visitor quests. A quest adds a visitor id, and a summary pairs that id
 * with objective data. The objective records the exercise, accumulated experience and coins
 * rewards, equipment upgrade level, reward type, exercise type and visitor quest type.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Data.Quests.Visitor;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class VisitorQuestSaveModel : QuestSaveModel
    {
        [JsonProperty("visitorId")]
        public int VisitorId { get; private set; }
    }

    public class VisitorQuestSummary
    {
        [JsonProperty("visitorId")]
        public int VisitorId { get; private set; }

        [JsonProperty("data")]
        public VisitorQuestObjectiveSaveModel Data { get; private set; }
    }

    /// <summary>
    /// Inherits iterationsDone and iterationsGoal from QuestObjectiveSaveModel.
    /// </summary>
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
        /// This type key is separate from QuestSaveModel's type, because this class does not derive
        /// from it.
        /// </summary>
        [JsonProperty("type")]
        public VisitorQuestType Type { get; private set; }
    }
}
