/*
 * Builds a quest out of a list of objective logics whose completions drive the quest's own
 * progress. Each objective added through AddObjective gets OnObjectiveCompleted as its callback,
 * which steps the quest and remembers the objective. The goal and done count are redefined as the
 * number of objectives and the number of completed ones, and the reward is the sum of the
 * objectives' coin and experience rewards.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Storables;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public abstract class BaseQuestLogicWithObjectives<TLogic, TData, TObjectiveLogic, TObjectiveData>
        : BaseQuestLogic<TLogic, TData>
        where TLogic : BaseQuestLogic<TLogic, TData>
	    where TData : BaseQuestData
	    where TObjectiveLogic : BaseQuestObjectiveLogic<TObjectiveData>
	    where TObjectiveData : BaseQuestObjectiveData
    {
        protected List<TObjectiveLogic> objectives = new List<TObjectiveLogic>();
        TObjectiveLogic lastCompletedObjective;
        
        public override QuestRewards Reward =>
            new QuestRewards(GetBaseCoinsReward(), GetBaseExperienceReward());
        
        /// <summary>
        /// Completion therefore means every objective is completed, whatever the base class's
        /// stored counter holds.
        /// </summary>
        public override int IterationsGoal =>
            ObjectivesCount;
        public override int IterationsDone =>
            ObjectivesCompleted;

        public int ObjectivesCount => objectives.Count;
        public int ObjectivesCompleted => objectives.Count(o => o.Completed);
        public List<TObjectiveLogic> Objectives =>
            objectives;
        /// <summary>
        /// The first objective that is not yet completed, or null once all are done.
        /// </summary>
        public TObjectiveLogic CurrentObjective =>
            objectives.FirstOrDefault(o => !o.Completed);
        /// <summary>
        /// Falls back to the first objective when the quest is completed but no completion has been
        /// recorded on this instance.
        /// </summary>
        public TObjectiveLogic LastCompletedObjective => lastCompletedObjective ?? (Completed ? Objectives[0] : null);

        public bool ShouldBecomeSportsman
        {
            get => data.shouldBecomeSportsman;
            set => data.shouldBecomeSportsman = value;
        }

        protected BaseQuestLogicWithObjectives(TData data) : base(data) { }
        
        /// <summary>
        /// Each objective's CompleteSteps fires its callback, so the quest is stepped once per
        /// objective and QuestCompleted is dispatched when the last one finishes.
        /// </summary>
        public void CompleteAllObjectives()
        {
            foreach (var objective in Objectives.Where(o => o.IterationsLeft > 0))
            {
                objective.CompleteSteps(objective.IterationsLeft);
            }
        }

        /// <summary>
        /// CompleteStep runs first, so listeners of QuestCompleted still see the previous
        /// LastCompletedObjective during that dispatch.
        /// </summary>
        public void OnObjectiveCompleted(BaseQuestObjectiveLogic<TObjectiveData> quest)
        {
            CompleteStep();
            lastCompletedObjective = (TObjectiveLogic)quest; 
        }

        protected void AddObjective(TObjectiveLogic objective)
        {
            // The callback must be set before the objective can complete, otherwise the objective
            // only logs an error.
            objective.OnObjectiveCompletedCallback = OnObjectiveCompleted;
            objectives.Add(objective);
        }

        /// <summary>
        /// Example: objectives paying 10, 0 and 25 coins give a single coin item of 35 with no
        /// bonus.
        /// </summary>
        protected IQuestRewardItem GetBaseCoinsReward()
        {
            int sum = objectives.Sum(o => o.CoinsReward);

            IQuestRewardItem item = new CurrencyQuestRewardItem<Coins>(new Coins(sum));

            return item;
        }

        protected IQuestRewardItem GetBaseExperienceReward()
        {
            int sum = objectives.Sum(o => o.ExperienceReward);

            IQuestRewardItem item = new ExpQuestRewardItem(sum);

            return item;
        }
    }
}
