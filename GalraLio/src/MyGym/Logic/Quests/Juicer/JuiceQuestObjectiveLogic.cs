/*
 * Quest objective to serve a given amount of one juice, with its reward and drink time taken from
 * the matching recipe row.
 */
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Quests.Base;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Juicer
{
	/// <summary>
	/// Serialization is opt-in and no member here is marked, so the recipe and the cached reward
	/// are not written to JSON.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class JuiceQuestObjectiveLogic : BaseQuestObjectiveLogic<JuiceQuestObjectiveData>
	{
		private QuestReward cachedReward;

		private JuiceRecipesTableData recipe;

		public JuiceQuestObjectiveLogic(JuiceQuestObjectiveData data) : base(data)
		{
			// First throws if no recipe matches juiceId, so an unknown id fails at construction.
			recipe = DataTables.instance.juiceRecipes.First(juiceRecipe => juiceRecipe.id == data.juiceId);
			// The reward scales with amount: a recipe paying 10 coins with amount 3 gives 30
			// coins.
			cachedReward = new QuestReward(QuestRewardType.CoinsAndExperience, recipe.reward_coins * data.amount, recipe.reward_exp * data.amount);
			// Counts as a single iteration whatever the amount.
			data.iterationsGoal = 1;
		}

		public override QuestReward Reward
		{
			get { return cachedReward; }
		}

		public ResourceType Juice
		{
			get { return data.juiceId; }
		}

		public int Amount
		{
			get { return data.amount; }
		}

		public float DrinkSeconds
		{
			get { return GetDrinkSeconds(); }
		}

		public int ExerciseId
		{
			get { return GetExerciseId(); }
		}

		public int ExerciseCompleteId
		{
			get { return GetExerciseCompleteId(); }
		}

		private float GetDrinkSeconds()
		{
			if (recipe != null)
			{
				// Total drink time for the whole amount: a 20-second drink time with amount 3
				// gives 60 seconds.
				return (float) recipe.drink_time.TotalSeconds * Amount;
			}

			Debug.LogError("JuiceQuestObjectiveLogic recipe is null");
			return 1.0f;
		}

		private int GetExerciseId()
		{
			if (recipe != null)
			{
				return recipe.exercise_id;
			}

			Debug.LogError("JuiceQuestObjectiveLogic recipe is null");
			return 0;
		}

		private int GetExerciseCompleteId()
		{
			if (recipe != null)
			{
				return recipe.exercise_complete_id;
			}

			Debug.LogError("JuiceQuestObjectiveLogic recipe is null");
			return 0;
		}
	}
}
