using System.Linq;
using GalraLio.MyGym.Logic.Quests.Base;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Quests;
using System;
using GalraLio.MyGym.Logic.Quests.Juicer;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    /// <summary>
    /// Abstract base quest that handles objectives and its completion.
    /// </summary>
    /// <typeparam name="QuestDataT">Quest data type parameter</typeparam>
    /// <typeparam name="QuestObjectiveLogicT">Objective logic type parameter</typeparam>
    /// <typeparam name="QuestObjectiveDataT">Objective data type</typeparam>
    public abstract class BaseQuestLogicWithObjectives<QuestDataT, QuestObjectiveLogicT, QuestObjectiveDataT> : BaseQuestLogic<QuestDataT>
            where QuestDataT : BaseQuestData
            where QuestObjectiveLogicT : BaseQuestObjectiveLogic<QuestObjectiveDataT>
            where QuestObjectiveDataT : BaseQuestObjectiveData
    {   
        // List of quest objectives
        protected List<QuestObjectiveLogicT> objectives = new List<QuestObjectiveLogicT>();  

        // Objective which was completed on previous completing step
        private QuestObjectiveLogicT lastCompletedObjective;

        public BaseQuestLogicWithObjectives(QuestDataT data) : base(data)
        {
        }

        /// <summary>
        /// Recomputed on each read, so it always reflects the current objectives and CoinsBonus.
        /// </summary>
        public override QuestReward Reward
        {
            get { return new QuestReward(GetRewardType(), GetRewardCoins(), GetRewardExp()); }
        }

        /// <summary>
        /// Each objective counts as one iteration of the quest, so quest progress is objectives
        /// completed out of objectives added.
        /// </summary>
        public override int IterationsGoal
        {
            get { return ObjectivesCount; }
        }

        public override int IterationsDone
        {
            get { return ObjectivesCompleted; }
        }

        /// <summary>
        ///  Property to get objectives count.
        /// </summary>
        public int ObjectivesCount
        {
            get { return objectives.Count; }
        }

        /// <summary>
        /// Property to get completed objectives count.
        /// </summary>
        public int ObjectivesCompleted
        {
            get { return objectives.Count(o => o.Completed); }
        }

        /// <summary>
        /// Returns list of objectives.
        /// </summary>
        public List<QuestObjectiveLogicT> Objectives
        {
            get { return objectives; }
        }

        /// <summary>
        /// Returns current objective.
        /// </summary>
        public QuestObjectiveLogicT CurrentObjective
        {
            // Objectives are completed in list order, so the first incomplete one is current; null
            // once all are done or when there are none.
            get { return objectives.Where(o => !o.Completed).FirstOrDefault(); }// We need first incompleted objective for current.
        }

        /// <summary>
        /// Getter for objectives completed in previous steps;
        /// If Quest is completed, returns first objective.
        /// </summary>
        public QuestObjectiveLogicT LastCompletedObjective
        {
            // Falls back to the first objective for a completed quest with no recorded objective;
            // this throws if the quest has no objectives.
            get { return lastCompletedObjective ?? ((Completed) ? Objectives[0] : null); }
        }

        /// <summary>
        /// Fractional bonus on summed objective coins, e.g. 0.25 adds a quarter.
        /// </summary>
        public float CoinsBonus { get; set; }

        /// <summary>
        /// Could be called for debug purposes to complete all objectives in quest.
        /// </summary>
        public void CompleteAllObjectives()
        {
            foreach (var objective in Objectives)
            {
                objective.CompleteAllSteps();
            }
        }

        /// <summary>
        /// Advances the quest by one step before remembering the objective; the cast assumes only
        /// objectives added through AddObjective call back here.
        /// </summary>
        public void OnObjectiveCompleted(BaseQuestObjectiveLogic<QuestObjectiveDataT> quest)
        {
            base.CompleteStep();

            lastCompletedObjective = (QuestObjectiveLogicT)quest;
        }

        protected void AddObjective(QuestObjectiveLogicT objective)
        {
            // Wires the callback before adding, so an objective completed later reports back to
            // this quest.
            objective.OnObjectiveCompletedCallback = OnObjectiveCompleted;
            objectives.Add(objective);
        }

        protected int GetRewardCoins()
        {
            int totalCoins = objectives.Sum(o => o.Reward.coins);

            // Bonus is floored separately and added, e.g. 130 coins with CoinsBonus 0.25 gives 130
            // + floor(32.5) = 162.
            return totalCoins + (int)Math.Floor(totalCoins * CoinsBonus);
        }

        protected int GetRewardExp()
        {
            return objectives.Sum(o => o.Reward.experience);
        }

        protected QuestRewardType GetRewardType()
        {
            // A single BecameSportsmen objective makes the whole quest reward BecameSportsmen.
            return objectives.Any(o => o.Reward.rewardType == QuestRewardType.BecameSportsmen) ? QuestRewardType.BecameSportsmen :
                QuestRewardType.CoinsAndExperience;
        }
    }
}
