/*
 * Quest logic whose progress is the number of completed objectives rather than a stored counter,
 * so it counts as completed once every objective is, and at once when it has none. Each objective
 * added through AddObjective reports back through OnObjectiveCompleted, which advances the base
 * step and records that objective. Rewards are summed again from all objectives on each read of
 * Reward.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Quests.Base
{
	public abstract class BaseQuestLogicWithObjectives<TLogic, TData, TObjectiveLogic, TObjectiveData> : BaseQuestLogic<TLogic, TData>
		where TLogic: BaseQuestLogic<TLogic, TData>
		where TData : BaseQuestData
		where TObjectiveLogic : BaseQuestObjectiveLogic<TObjectiveData>
		where TObjectiveData : BaseQuestObjectiveData
	{
		private TObjectiveLogic lastCompletedObjective = null;

		protected List<TObjectiveLogic> objectives = new List<TObjectiveLogic>();
		
		public override QuestRewards Reward => new QuestRewards(
			GetBaseCoinsReward(),
			GetBaseExperienceReward() );
		
		public override int IterationsGoal => ObjectivesCount;
		public override int IterationsDone => ObjectivesCompleted;

		public int ObjectivesCount => objectives.Count;
		public int ObjectivesCompleted => objectives.Count( o => o.Completed );
		public List<TObjectiveLogic> Objectives => objectives;
		public TObjectiveLogic CurrentObjective => objectives.FirstOrDefault( o => !o.Completed );
		/// <summary>
		/// Without a recorded objective, a completed quest falls back to its first objective.
		/// </summary>
		public TObjectiveLogic LastCompletedObjective => lastCompletedObjective ?? ( Completed ? Objectives[0] : null );
		public bool ShouldBecomeSportsman
		{
			get => data.shouldBecomeSportsman;
			set => data.shouldBecomeSportsman = value;
		}


		protected BaseQuestLogicWithObjectives( TData data ) :
			base( data )
		{
		}

		public void OnObjectiveCompleted( BaseQuestObjectiveLogic<TObjectiveData> quest )
		{
			CompleteStep();
			
			// The cast throws if the reporting objective is not a TObjectiveLogic.
			lastCompletedObjective = ( TObjectiveLogic )quest;
		}

		protected void AddObjective( TObjectiveLogic objective )
		{
			objective.OnObjectiveCompletedCallback = OnObjectiveCompleted;
			objectives.Add( objective );
		}

		protected IQuestRewardItem GetBaseCoinsReward()
		{
			// For example, objectives worth 10 and 15 coins give a reward of 25 Coins.
			int baseErnedCoins = objectives.Sum( o => o.CoinsReward );

			return new CurrencyQuestRewardItem<Coins>(
				new Coins( baseErnedCoins ) );
		}
		
		protected IQuestRewardItem GetBaseExperienceReward()
		{
			int expReward = objectives.Sum( o => o.ExperienceReward );
			
			return new ExpQuestRewardItem( expReward );
		}
	}
}
