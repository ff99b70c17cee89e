/*
 * Exposes a juice objective's juice and amount and, through its recipe, the drink time and
 * exercise ids, falling back to fixed values with an error log when no recipe is set.
 */
using Data;
using Data.JuiceBar;
using Data.Quests.Juicer;
using Logic.Quests.Base;
using Newtonsoft.Json;

namespace Logic.Quests.Juicer
{
    /// <summary>
    /// With OptIn, Json.NET serializes only members marked with JsonProperty; the rest stay out of
    /// the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JuiceQuestObjectiveLogic : BaseQuestObjectiveLogic<JuiceQuestObjectiveData>
    {
        private QuestReward _reward;
        private JuiceRecipesTableData recipe = null;
        
        public PlayerProfile.ResourceType juice
        {
            get { return data.juiceId; }
        }

        public int amount
        {
            get { return data.amount; }
        }

        public float drinkSeconds { get { return GetDrinkSeconds(); } }

        public int exerciseId
        {
            get { return GetExerciseId(); }
        }
        
        public int exerciseCompleteId
        {
            get { return GetExerciseCompleteId(); }
        }

        public override QuestReward reward { get { return _reward; } }

        /// <summary>
        /// Scales the recipe's drink time by amount, so a 30-second recipe with amount 2 gives 60
        /// seconds; without a recipe it returns 1 second.
        /// </summary>
        private float GetDrinkSeconds()
        {
            if (recipe != null) {
                return (float)recipe.drink_time.TotalSeconds * amount;
            }
            UnityEngine.Debug.LogError("JuiceQuestObjectiveLogic recipe is null");
            return 1f;
        }

        /// <summary>
        /// Without a recipe this returns 0, after an error log.
        /// </summary>
        private int GetExerciseId()
        {
            if (recipe != null) {
                return recipe.exercise_id;
            }
            UnityEngine.Debug.LogError("JuiceQuestObjectiveLogic recipe is null");
            return 0;
        }
        
        /// <summary>
        /// Same rule as GetExerciseId: the recipe's value, or 0 with an error log.
        /// </summary>
        private int GetExerciseCompleteId()
        {
            if (recipe != null) {
                return recipe.exercise_complete_id;
            }
            UnityEngine.Debug.LogError("JuiceQuestObjectiveLogic recipe is null");
            return 0;
        }
    }
}
