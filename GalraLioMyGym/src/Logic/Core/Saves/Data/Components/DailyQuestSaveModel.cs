/*
 * Saved state of one daily quest. It adds to the shared quest fields the daily quest type, goal,
 * rewards, related id, exercise, equipment type and a float complexity.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Quests.DailyQuest;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class DailyQuestSaveModel : QuestSaveModel
    {
        [JsonProperty("dailyQuestType")]
        public DailyQuestType DailyQuestType { get; set; }

        [JsonProperty("iterationsGoal")]
        public int IterationsGoal { get; set; }

        /// <summary>
        /// -1 stays whenever the JSON has no "rewardCoins" key, because the initializer runs before
        /// deserialization assigns the properties that are present. The same holds for RewardExp.
        /// </summary>
        [JsonProperty("rewardCoins")]
        public int RewardCoins { get; set; } = -1;

        [JsonProperty("rewardExp")]
        public int RewardExp { get; set; } = -1;

        [JsonProperty("relatedId")]
        public int RelatedId { get; set; }

        [JsonProperty("exercise")]
        public Exercise Exercise { get; set; }

        [JsonProperty("equipment")]
        public EstateType Equipment { get; set; }

        [JsonProperty("complexity")]
        public float Complexity { get; set; }
    }
}
