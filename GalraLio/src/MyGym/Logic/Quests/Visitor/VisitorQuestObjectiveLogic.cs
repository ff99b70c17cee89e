/*
 * Tracks a visitor quest objective of one of two kinds: doing a specific exercise (ExerciseTier)
 * or earning points in one exercise stat (Stats). CompleteSteps adds the coins and experience
 * earned, scaled by the equipment's upgrade multipliers, into accumulated totals on the data
 * object. It then advances the base counter, which raises the completion callback. Reward and the
 * estimate methods add the remaining steps at base rate to those totals, plus optional upgrade
 * bonuses for given equipment. Balance values come from DataTables.instance, and the constructor
 * fills in zero accumulated totals from the steps already done.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Quests.Base;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Visitor
{
    /// <summary>
    /// With opt-in, Newtonsoft serializes only members that are explicitly marked; no member of
    /// this class carries such a mark.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class VisitorQuestObjectiveLogic : BaseQuestObjectiveLogic<VisitorQuestObjectiveData>
    {
        public VisitorQuestObjectiveLogic(VisitorQuestObjectiveData data) : base(data)
        {
            // clean up accumulated rewards from previous version
            if (data.iterationsDone > 0)
            {
                // Runs only when steps are done but either total is zero. Both totals are then
                // recomputed at base rates without upgrade multipliers. For example, ExerciseTier
                // with 3 done steps and 10 coins per exercise gives 30 coins.
                if (data.accumulatedCoinsReward == 0 || data.accumulatedExperienceReward == 0)
                {
                    int expectedCoinsReward = CompatGetRewardCoinsForDoneIterations();
                    int expectedExperienceReward = CompatGetRewardExpForDoneIterations();
                    // Both totals are replaced together, but only when at least one expected value
                    // is larger, so totals already above the base estimate are kept.
                    if (expectedCoinsReward > data.accumulatedCoinsReward || expectedExperienceReward > data.accumulatedExperienceReward)
                    {
                        Debug.LogFormat("Fixing Visitor Quest objective accumulated reward. Steps done: {0}, Coins: {1} (was {2}), Experience: {3} (was {4}).", IterationsDone, expectedCoinsReward, data.accumulatedCoinsReward, expectedExperienceReward, data.accumulatedExperienceReward);
                        data.accumulatedCoinsReward = expectedCoinsReward;
                        data.accumulatedExperienceReward = expectedExperienceReward;
                    }
                }
            }
        }

        public override QuestReward Reward
        {
            get
            {
                // The reward is the accumulated totals plus the remaining steps at base rate, as
                // computed by GetRewardCoins and GetRewardExp.
                return new QuestReward(RewardType, GetRewardCoins(), GetRewardExp());
            }
        }

        public VisitorQuestType Type
        {
            get
            {
                return data.type;
            }
        }

        public ExerciseType ExerciseType
        {
            get
            {
                return data.exerciseType;
            }
        }

        public Exercise Exercise
        {
            get
            {
                return data.exercise;
            }
        }

        public QuestRewardType RewardType
        {
            get
            {
                return data.rewardType;
            }
        }

        public void CompleteSteps(Exercise exercise, int equipmentUpgradeLevel)
        {
            // Returns early so a finished objective gains no more reward or progress.
            if (Completed)
            {
                Debug.LogError("Trying to call CompleteSteps for completed objective ");
                return;
            }

            if (Type == VisitorQuestType.ExerciseTier)
            {
                // The counter is raised directly rather than through CompleteStep, so it is not
                // clamped here and the callback has not run yet.
                ++data.iterationsDone;
                // equipmentUpgradeLevel is used as an index into the multiplier tables. For
                // example, 10 coins with a multiplier of 1.5 adds 15.
                data.accumulatedCoinsReward += Mathf.FloorToInt(data.exercise.profits.coins * DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[equipmentUpgradeLevel]);
                data.accumulatedExperienceReward += Mathf.FloorToInt(data.exercise.profits.exp * DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[equipmentUpgradeLevel]);

                if (Completed)
                {
                    // Runs only on reaching the goal. CompleteStep increments again but clamps
                    // back to the goal, so its effect here is to run the completion callback.
                    CompleteStep();
                }
            }
            else if (Type == VisitorQuestType.Stats)
            {
                // Progress is the exercise's points in the tracked stat, capped at what is left.
                // For example, 5 left and 3 points gives 3 steps.
                int steps = Mathf.Min(IterationsLeft, exercise.stats.Get(ExerciseType));
                if (steps > 0)
                {
                    BalanceData.QuestsBalance.VisitorQuestBalance.StatsObjectiveBalance statsObjective;
                    // With a balance entry, the reward is steps times the stat multiplier times
                    // the upgrade multiplier, for example floor(3 × 2 × 1.5) = 9 coins. Without an
                    // entry, the stat multiplier counts as 1.
                    if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(ExerciseType, out statsObjective))
                    {
                        data.accumulatedCoinsReward += Mathf.FloorToInt(steps * statsObjective.coinsRewardMultiplier * DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[equipmentUpgradeLevel]);
                        data.accumulatedExperienceReward += Mathf.FloorToInt(steps * statsObjective.experienceRewardMultiplier * DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[equipmentUpgradeLevel]);
                    }
                    else
                    {
                        data.accumulatedCoinsReward += Mathf.FloorToInt(steps * DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[equipmentUpgradeLevel]);
                        data.accumulatedExperienceReward += Mathf.FloorToInt(steps * DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[equipmentUpgradeLevel]);
                    }

                    // The reward is accumulated before progress, so the totals are already updated
                    // when the completion callback runs.
                    CompleteSteps(steps);
                }
            }
            else
            {
                Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
            }
        }

        public int GetSkipCost()
        {
            if (Type == VisitorQuestType.ExerciseTier)
            {
                // The ExerciseTier skip cost depends only on the exercise duration in whole
                // seconds, not on the steps left.
                return DynamicPrice.GetSkipCost((int)data.exercise.duration.TotalSeconds);
            }
            else if (Type == VisitorQuestType.Stats)
            {
                BalanceData.QuestsBalance.VisitorQuestBalance.StatsObjectiveBalance statsObjective;
                if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(ExerciseType, out statsObjective))
                {
                    // The Stats skip cost scales with the steps left; without a balance entry for
                    // the stat it falls through to 0.
                    return Mathf.FloorToInt(IterationsLeft * statsObjective.skipCost);
                }
            }
            else
            {
                Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
            }

            return 0;
        }

        public QuestEstimatedRewards CalculateEstimatedRewards(IEquipmentInfo equipmentInfo)
        {
            // With upgraded equipment, three rewards are built: the plain estimate, then the bonus
            // using the smallest and the largest stat points among the equipment's exercises. Null
            // or unupgraded equipment yields only the plain estimate.
            if (equipmentInfo != null && equipmentInfo.upgradeLevel > 0)
            {
                return new QuestEstimatedRewards(
                    new QuestReward(RewardType, GetRewardCoins(), GetRewardExp()),
                    new QuestReward(RewardType, GetRewardCoinsBonus(equipmentInfo, true), GetRewardExpBonus(equipmentInfo, true)),
                    new QuestReward(RewardType, GetRewardCoinsBonus(equipmentInfo, false), GetRewardExpBonus(equipmentInfo, false)));
            }
            else
            {
                return new QuestEstimatedRewards(new QuestReward(RewardType, GetRewardCoins(), GetRewardExp()));
            }
        }

        public bool CanUseEquipment(EstateType estateType, int tier)
        {
            // Equipment counts only if it is usable and the objective is unfinished. Stats
            // objectives accept any equipment that gives points in the tracked stat and ignore the
            // tier argument.
            if (estateType.isUsable && !Completed)
            {
                if (Type == VisitorQuestType.ExerciseTier)
                {
                    foreach (int exerciseId in estateType.exercisesIds)
                    {
                        // Matches the exercise by id and also requires its tier to equal the
                        // requested one.
                        if (exerciseId == Exercise.id && Exercise.tier == tier)
                        {
                            return true;
                        }
                    }
                }
                else if (Type == VisitorQuestType.Stats)
                {
                    return estateType.stats.Get(ExerciseType) > 0;
                }
            }
            return false;
        }
        public bool CanUseEquipment(EstateType estateType)
        {
            if (estateType.isUsable && !Completed)
            {
                if (Type == VisitorQuestType.ExerciseTier)
                {
                    foreach (int exerciseId in estateType.exercisesIds)
                    {
                        // Unlike the overload above, any tier of the exercise matches here.
                        if (exerciseId == Exercise.id)
                        {
                            return true;
                        }
                    }
                }
                else if (Type == VisitorQuestType.Stats)
                {
                    return estateType.stats.Get(ExerciseType) > 0;
                }
            }
            return false;
        }

        private int GetRewardCoins()
        {
            if (Type == VisitorQuestType.ExerciseTier)
            {
                // Remaining steps are valued at the base profit without upgrade multipliers. For
                // example, 30 accumulated, 10 coins each and 2 left gives 50.
                return data.accumulatedCoinsReward + data.exercise.profits.coins * IterationsLeft;
            }
            else if (Type == VisitorQuestType.Stats)
            {
                BalanceData.QuestsBalance.VisitorQuestBalance.StatsObjectiveBalance statsObjective;
                if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(ExerciseType, out statsObjective))
                {
                    return data.accumulatedCoinsReward + Mathf.FloorToInt(IterationsLeft * statsObjective.coinsRewardMultiplier);
                }
                else
                {
                    // Without a balance entry, each remaining stat point is worth one coin.
                    return data.accumulatedCoinsReward + IterationsLeft;
                }
            }

            Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
            return 0;
        }

        private int GetRewardExp()
        {
            // Branches on Exercise being set rather than on Type, so an objective with an exercise
            // takes the per-exercise path whatever its Type.
            if (Exercise != null)
            {
                return data.accumulatedExperienceReward + data.exercise.profits.exp * IterationsLeft;
            }
            else if (Type == VisitorQuestType.Stats)
            {
                BalanceData.QuestsBalance.VisitorQuestBalance.StatsObjectiveBalance statsObjective;
                if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(ExerciseType, out statsObjective))
                {
                    return data.accumulatedExperienceReward + Mathf.FloorToInt(IterationsLeft * statsObjective.experienceRewardMultiplier);
                }
                else
                {
                    return data.accumulatedExperienceReward + IterationsLeft;
                }
            }

            Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
            return 0;
        }

        private int GetRewardCoinsBonus(IEquipmentInfo equipmentInfo, bool useMinimumBonus)
        {
            if (Type == VisitorQuestType.ExerciseTier)
            {
                if (IterationsLeft > 0 && CanUseEquipment(equipmentInfo.estateType, data.exercise.tier))
                {
                    // Only the part of the multiplier above 1 counts as bonus, floored at zero,
                    // for one exercise use. For example, 10 coins at 1.5 gives 5.
                    return Mathf.FloorToInt(data.exercise.profits.coins * Mathf.Max(0, DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[equipmentInfo.upgradeLevel] - 1));
                }
            }
            else if (Type == VisitorQuestType.Stats)
            {
                // Passes tier 0 because the Stats branch of CanUseEquipment does not look at the
                // tier.
                if (IterationsLeft > 0 && CanUseEquipment(equipmentInfo.estateType, 0))
                {
                    BalanceData.QuestsBalance.VisitorQuestBalance.StatsObjectiveBalance statsObjective;
                    bool hasBalance = DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(ExerciseType, out statsObjective);
                    // The minimum or maximum stat points among the equipment's exercises bound the
                    // steps one use can give. LINQ Min and Max throw if the equipment lists no
                    // exercises.
                    int steps = Mathf.Min(IterationsLeft, (useMinimumBonus ? equipmentInfo.estateType.exercises.Min(x => x.stats.Get(ExerciseType)) : equipmentInfo.estateType.exercises.Max(x => x.stats.Get(ExerciseType))));
                    if (steps > 0)
                    {
                        // For example, 3 steps with upgrade multiplier 1.5 and stat multiplier 2
                        // gives floor(3 × 0.5 × 2) = 3 coins.
                        return Mathf.FloorToInt(steps * Mathf.Max(0, DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[equipmentInfo.upgradeLevel] - 1) * (hasBalance ? statsObjective.coinsRewardMultiplier : 1));
                    }
                }
            }
            else
            {
                Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
            }

            return 0;
        }

        private int GetRewardExpBonus(IEquipmentInfo equipmentInfo, bool useMinimumBonus)
        {
            if (Type == VisitorQuestType.ExerciseTier)
            {
                if (IterationsLeft > 0 && CanUseEquipment(equipmentInfo.estateType, data.exercise.tier))
                {
                    // Follows the same bonus rule as GetRewardCoinsBonus, using the experience
                    // multipliers.
                    return Mathf.FloorToInt(data.exercise.profits.exp * Mathf.Max(0, DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[equipmentInfo.upgradeLevel] - 1));
                }
            }
            else if (Type == VisitorQuestType.Stats)
            {
                if (IterationsLeft > 0 && CanUseEquipment(equipmentInfo.estateType, 0))
                {
                    BalanceData.QuestsBalance.VisitorQuestBalance.StatsObjectiveBalance statsObjective;
                    bool hasBalance = DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(ExerciseType, out statsObjective);
                    int steps = Mathf.Min(IterationsLeft, (useMinimumBonus ? equipmentInfo.estateType.exercises.Min(x => x.stats.Get(ExerciseType)) : equipmentInfo.estateType.exercises.Max(x => x.stats.Get(ExerciseType))));
                    if (steps > 0)
                    {
                        return Mathf.FloorToInt(steps * Mathf.Max(0, DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[equipmentInfo.upgradeLevel] - 1) * (hasBalance ? statsObjective.experienceRewardMultiplier : 1));
                    }
                }
            }
            else
            {
                Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
            }

            return 0;
        }

        /// <summary>
        /// Computes base-rate coins for steps already done; only the constructor calls it, to fill
        /// in the totals.
        /// </summary>
        private int CompatGetRewardCoinsForDoneIterations()
        {
            if (Type == VisitorQuestType.ExerciseTier)
            {
                return data.exercise.profits.coins * IterationsDone;
            }
            else if (Type == VisitorQuestType.Stats)
            {
                BalanceData.QuestsBalance.VisitorQuestBalance.StatsObjectiveBalance statsObjective;
                if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(ExerciseType, out statsObjective))
                {
                    return Mathf.FloorToInt(IterationsDone * statsObjective.coinsRewardMultiplier);
                }
                else
                {
                    return IterationsDone;
                }
            }

            Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
            return 0;
        }

        private int CompatGetRewardExpForDoneIterations()
        {
            // Like GetRewardExp, this branches on Exercise being set rather than on Type.
            if (Exercise != null)
            {
                return data.exercise.profits.exp * IterationsDone;
            }
            else if (Type == VisitorQuestType.Stats)
            {
                BalanceData.QuestsBalance.VisitorQuestBalance.StatsObjectiveBalance statsObjective;
                if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(ExerciseType, out statsObjective))
                {
                    return Mathf.FloorToInt(IterationsDone * statsObjective.experienceRewardMultiplier);
                }
                else
                {
                    // Without a balance entry, each done stat point counts as one experience.
                    return IterationsDone;
                }
            }

            Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
            return 0;
        }
    }
}
