/*
 * One juice line of a juice order. At construction it looks up the recipe for its juice id and
 * fixes the iteration goal at 1. From the recipe it derives coins, experience and drink time by
 * multiplying recipe values by the amount, and it also exposes the recipe's exercise ids.
 */
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Base;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Quests.Juicer
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JuiceQuestObjectiveLogic : BaseQuestObjectiveLogic<JuiceQuestObjectiveData>
    {
        private JuiceRecipesTableData recipe;
        /// <summary>
        /// Scales with amount: reward_coins 5 and amount 2 give 10. Unlike the getters below, this
        /// reads the recipe with no null check.
        /// </summary>
        public override int CoinsReward => recipe.reward_coins * data.amount;
        public override int ExperienceReward => recipe.reward_exp * data.amount;
        
        public GalraLio.MyGym.Logic.Storables.StorableType Juice => data.juiceId;
        public int Amount => data.amount;

        public float DrinkSeconds => GetDrinkSeconds();
        public int ExerciseId => GetExerciseId();
        public int ExerciseCompleteId => GetExerciseCompleteId();

        public JuiceQuestObjectiveLogic(JuiceQuestObjectiveData data) : base(data)
        {
            // First throws if no recipe has this juice id, so construction fails for an unknown
            // juice.
            recipe = DataTables.instance.juiceRecipes.First(juiceRecipe => juiceRecipe.id == data.juiceId);
            // The data object passed in is changed in place, so the saved objective data also
            // carries 1.
            data.iterationsGoal = 1;    // always 1, number of juice testate in data
        }

        private float GetDrinkSeconds()
        {
            if(recipe != null)
            {
                // A drink_time of 30 seconds with amount 2 gives 60.
                return (float)recipe.drink_time.TotalSeconds * Amount;
            }
            else
            {
                Debug.LogError("JuiceQuestObjectiveLogic recipe is null");
                // The fallbacks keep callers running: 1 second here and 0 for the exercise ids
                // below.
                return 1f;
            }
        }

        private int GetExerciseId()
        {
            if(recipe != null)
            {
                return recipe.exercise_id;
            }
            else
            {
                Debug.LogError("JuiceQuestObjectiveLogic recipe is null");
                return 0;
            }
        }
        
        private int GetExerciseCompleteId()
        {
            if(recipe != null)
            {
                return recipe.exercise_complete_id;
            }
            else
            {
                Debug.LogError("JuiceQuestObjectiveLogic recipe is null");
                return 0;
            }
        }
    }
}
