/*
 * Extends the common quest save fields with what a daily quest needs: reward amounts and resource,
 * goal iterations, related id, exercise, equipment type and complexity.
 */
using Newtonsoft.Json;

using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class DailyQuestSaveModel : QuestSaveModel
    {
        /// <summary>
        /// A save without rewardCoins deserializes to -1 rather than 0, because the initializer
        /// runs before missing keys are skipped.
        /// </summary>
        [JsonProperty( "rewardCoins" )] public int RewardCoins { get; set; } = -1;

        /// <summary>
        /// RewardExp follows the same -1 default as RewardCoins when the key is absent.
        /// </summary>
        [JsonProperty( "rewardExp" )] public int RewardExp { get; set; } = -1;
        [JsonProperty( "dailyQuestType" )] public DailyQuestType DailyQuestType { get; set; }
        [JsonProperty( "iterationsGoal" )] public int IterationsGoal { get; set; }
        [JsonProperty( "relatedId" )] public int RelatedId { get; set; }
        [JsonProperty( "exercise" )] public Exercise Exercise { get; set; }
        [JsonProperty( "equipment" )] public EstateType Equipment { get; set; }
        [JsonProperty("complexity")] public float Complexity { get; set; }
        [JsonProperty( "rewardResource" )] public ResourceType RewardResource { get; set; }
    }
}
