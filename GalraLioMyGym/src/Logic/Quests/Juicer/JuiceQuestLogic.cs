/*
 * A juice order quest tied to one juicer person by its juicer id, made of up to four objectives
 * that each name a juice and an amount. From those objectives it derives the combined resource
 * cost of the order, the total drink time and the exercise ids, which are read from the first
 * objective. The reward starts from the base coin and experience items and passes through each
 * reward modifier in turn. Checking whether the player can pay and removing the quest are both
 * done through callbacks that the owner supplies at construction, so the quest holds no reference
 * to the player profile or to the quest list.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Quests.Juicer
{
    public class JuiceQuestLogic : BaseQuestLogicWithObjectives<
        JuiceQuestLogic,
        JuiceQuestData,
        JuiceQuestObjectiveLogic,
        JuiceQuestObjectiveData>
    {
        /// <summary>
        /// An empty array rather than null, so ApplyBonusesToObjectiveReward loops zero times when
        /// the constructor receives null modifiers.
        /// </summary>
        private readonly IQuestRewardModifier<JuiceQuestLogic>[] rewardModifiers = new IQuestRewardModifier<JuiceQuestLogic>[0];

        /// <summary>
        /// Owner-supplied check of whether a cost can be paid; the second argument is the strict
        /// flag, which IsReadyToComplete passes as false.
        /// </summary>
        private Func<Cost, bool /*strict*/, bool> CanSpend;
        /// <summary>
        /// Owner-supplied callback that takes this quest out of the owner's list; Remove only
        /// forwards to it.
        /// </summary>
        private Action<JuiceQuestLogic> RemoveQuest;

        public int JuicerId => data.juicerId;
        /// <summary>
        /// Computed on every read, so each access builds a fresh Cost from the current objectives.
        /// </summary>
        public Cost Order => GetOrder();
        public float DrinkSeconds => GetDrinkSeconds();
        public int ExerciseId => GetExerciseId();
        public int ExerciseCompleteId => GetExerciseCompleteId();
        public bool ReadyToComplete => IsReadyToComplete();

        /// <summary>
        /// Rebuilt on every read from the base coin and experience items, then run through the
        /// reward modifiers.
        /// </summary>
        public override QuestRewards Reward => ApplyBonusesToObjectiveReward(new QuestRewards(new IQuestRewardItem[]
        {
            GetBaseCoinsReward(),
            GetBaseExperienceReward()
        }));

        public JuiceQuestLogic(JuiceQuestData juiceQuestData,
            Func<Cost, bool, bool> CanSpend,
            Action<JuiceQuestLogic> RemoveQuest,
            IQuestRewardModifier<JuiceQuestLogic>[] modifiers) : base(juiceQuestData)
        {
            this.CanSpend = CanSpend;
            this.RemoveQuest = RemoveQuest;

            if (modifiers != null)
            {
                rewardModifiers = modifiers;
            }
        }
        
        /// <summary>
        /// Builds objectives from saved data. It is skipped entirely when objectivesData is null or
        /// the base has not created the objectives list. Only the first four entries are turned
        /// into objectives; any extra are dropped and logged as an error.
        /// </summary>
        public JuiceQuestLogic(JuiceQuestData juiceQuestData,
            JuiceQuestObjectiveData[] objectivesData,
            Func <Cost, bool, bool> CanSpend,
            Action<JuiceQuestLogic> RemoveQuest,
            IQuestRewardModifier<JuiceQuestLogic>[] modifiers) : this(juiceQuestData, CanSpend, RemoveQuest, modifiers)
        {
            if (objectivesData != null)
            {
                if (objectives != null)
                {
                    for (int i = 0; i < objectivesData.Length; i++)
                    {
                        if (i < 4)
                        {
                            JuiceQuestObjectiveLogic questObjective = new JuiceQuestObjectiveLogic(objectivesData[i]);
                            AddObjective(questObjective);
                        }
                    }

                    if (objectivesData.Length > 4)
                    {
                        Debug.LogErrorFormat("JuiceQuestLogic : trying to construct with {0} objectives", objectivesData.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the four-objective limit: a fifth call logs a warning and the data is dropped
        /// rather than raising an exception.
        /// </summary>
        public virtual void AddObjective(JuiceQuestObjectiveData data)
        {
            if (Objectives.Count < 4)
            {
                JuiceQuestObjectiveLogic questObjective = new JuiceQuestObjectiveLogic(data);
                AddObjective(questObjective);
            }
            else
            {
                Debug.LogWarningFormat("JuiceQuestLogic : trying to add more than 4 objectives");
            }
        }

        public void Remove()
        {
            RemoveQuest.Invoke(this);
        }

        /// <summary>
        /// Modifiers are chained, and each receives the previous one's output, so their order in
        /// the array can change the final reward.
        /// </summary>
        private QuestRewards ApplyBonusesToObjectiveReward(QuestRewards accumulatedResult)
        {
            foreach (var rewardModifier in rewardModifiers)
            {
                accumulatedResult = rewardModifier.ApplyChangeIfNecessaryTo(this, accumulatedResult);
            }
           
            return accumulatedResult;
        }

        /// <summary>
        /// Adds IterationsGoal, not Amount, for each objective whose juice matches; a quest with no
        /// matching objectives gives 0.
        /// </summary>
        public int CountJuiceInObjectives(StorableType juiceId)
        {
            int total = 0;

            foreach (var objective in Objectives)
            {
                if (objective.Juice == juiceId)
                    total += objective.IterationsGoal;
            }
            return total;
        }
        
        private Cost GetOrder()
        {
            Cost result = new Cost { type = Cost.CostType.ResourcesOnly };
            
            foreach (var objective in Objectives)
            {
                result.AddResource(objective.Juice, objective.Amount);
            }
            return result;
        }

        private float GetDrinkSeconds()
        {
            // Sum over all objectives; with no objectives it is 0.
            return Objectives.Sum(x => x.DrinkSeconds);
        }

        private int GetExerciseId()
        {
            // Only the first objective is consulted; when there are none, -1 is returned after a
            // warning.
            if(Objectives.Count > 0)
            {
                return Objectives.First().ExerciseId;
            }
            else
            {
                Debug.LogWarningFormat("JuiceQuestLogic : no objectives, cannot get exercise id.");
                return -1;
            }
        }

        private int GetExerciseCompleteId()
        {
            if(Objectives.Count > 0)
            {
                return Objectives.First().ExerciseCompleteId;
            }
            else
            {
                Debug.LogWarningFormat("JuiceQuestLogic : no objectives, cannot get exercise complete id.");
                return -1;
            }
        }

        private bool IsReadyToComplete()
        {
            // Uses the current Order and the non-strict form of the spend check.
            return CanSpend( Order, false );
        }
    }
}
