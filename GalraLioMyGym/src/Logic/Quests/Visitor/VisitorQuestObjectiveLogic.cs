/*
 * Tracks progress and rewards for one visitor quest objective of either Exercise or Stats type.
 * Each completed step adds floored coin and experience amounts, scaled by an equipment upgrade
 * multiplier, to totals kept in data. Only after that is the base class told to count the steps.
 * CoinsReward and ExperienceReward report those totals plus the remaining iterations valued at
 * base rate. Other methods estimate the skip cost, estimate the upgrade bonus range for a piece of
 * equipment, and check whether equipment fits the objective. The constructor rebuilds the totals
 * for loaded data that shows progress but a zero total.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using strange.extensions.injector.api;
using GalraLio.MyGym.Data;
using static GalraLio.MyGym.Data.BalanceData.QuestsBalance;
using static GalraLio.MyGym.Data.BalanceData.QuestsBalance.VisitorQuestBalance;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Visitor
{
    /// <summary>
    /// With opt-in serialization only members marked for JSON are written, and none of the members
    /// declared in this class carry such a mark.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class VisitorQuestObjectiveLogic : BaseQuestObjectiveLogic<VisitorQuestObjectiveData>
    {
        /// <summary>
        /// Must be injected before GetRemainingSkipCost runs on an Exercise objective, because that
        /// branch calls it without a null check.
        /// </summary>
        [Inject]
        public ISkipStrategy SkipStrategy { get; set; }

        /// <summary>
        /// Expected total reward is the amount already earned plus the remaining iterations at base
        /// rate, with no upgrade multiplier applied to the remainder.
        /// </summary>
        public override int CoinsReward => GetBaseCoinsReward();
        public override int ExperienceReward => GetBaseExperienceReward();

        public VisitorQuestType Type => data.type;

        public ExerciseType ExerciseType => data.exerciseType;

        public Exercise Exercise => data.exercise;

        public VisitorQuestObjectiveLogic(VisitorQuestObjectiveData data) : base(data)
        {
            // Runs only when progress exists but at least one accumulated total is zero. The
            // totals are then recomputed at base rate from IterationsDone.
            if (data.iterationsDone > 0 && (data.accumulatedCoinsReward == 0 || data.accumulatedExperienceReward == 0))
            {
                var coins = CompatGetRewardCoinsForDoneIterations();
                var exp = CompatGetRewardExpForDoneIterations();

                // If either recomputed value is larger, both fields are overwritten together, so
                // the other field can drop to its base-rate value. Example: 3 exercise steps at 10
                // coins and 5 exp give 30 and 15; stored values of 0 coins and 20 exp become 30
                // and 15.
                if (coins > data.accumulatedCoinsReward || exp > data.accumulatedExperienceReward)
                {
                    Debug.LogFormat(
                        "Fixing Visitor Quest objective accumulated reward. Steps done: {0}, Coins: {1} (was {2}), Experience: {3} (was {4}).",
                        IterationsDone, coins, data.accumulatedCoinsReward, exp, data.accumulatedExperienceReward);
                    data.accumulatedCoinsReward = coins;
                    data.accumulatedExperienceReward = exp;
                }
            }
        }

        /// <summary>
        /// Used when the visitor works on equipment of a given upgrade level, which must be a valid
        /// index into both multiplier arrays. For Exercise objectives the exercise argument is not
        /// read, and each call completes exactly one step.
        /// </summary>
        public void CompleteSteps(Exercise exercise, int equipmentUpgradeLevel)
        {
            // Completed objectives add no more reward and count no more steps.
            if (Completed)
            {
                Debug.LogError("Trying to call CompleteSteps for completed objective ");
                return;
            }

            if (Type == VisitorQuestType.Exercise)
            {
                // One step's reward is the objective's own exercise profit times the upgrade
                // multiplier, floored. Example: 10 coins at multiplier 1.5 adds 15.
                data.accumulatedCoinsReward +=
                    Mathf.FloorToInt(data.exercise.profits.coins *
                                     DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[
                                         equipmentUpgradeLevel]);

                data.accumulatedExperienceReward +=
                    Mathf.FloorToInt(data.exercise.profits.exp *
                                     DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[
                                         equipmentUpgradeLevel]);
                // Calls the base implementation directly rather than the override below, so the
                // reward is not added a second time.
                base.CompleteSteps(1);
            }
            else if (Type == VisitorQuestType.Stats)
            {
                // A Stats objective advances by the performed exercise's value for this
                // objective's stat, capped at what is left. Example: 4 left and a stat of 6 gives
                // 4 steps.
                var stepsToDo = Mathf.Min(IterationsLeft, exercise.stats.Get(ExerciseType));
                if (stepsToDo > 0)
                {
                    // With a balance entry, the gain is steps × stat multiplier × upgrade
                    // multiplier, floored once. Example: 4 × 2.5 × 1.2 gives 12.
                    if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
                        ExerciseType,
                        out StatsObjectiveBalance statsObjectiveBalance))
                    {
                        data.accumulatedCoinsReward +=
                            Mathf.FloorToInt(stepsToDo * statsObjectiveBalance.coinsRewardMultiplier *
                                             DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[
                                                 equipmentUpgradeLevel]);

                        data.accumulatedExperienceReward +=
                            Mathf.FloorToInt(stepsToDo * statsObjectiveBalance.experienceRewardMultiplier *
                                             DataTables.instance.balanceData.Equipment.Upgrades
                                                 .experienceRewardMultipliers[equipmentUpgradeLevel]);
                    }
                    else
                    {
                        // Without a balance entry, the stat multiplier is treated as 1.
                        data.accumulatedCoinsReward +=
                            Mathf.FloorToInt(stepsToDo * DataTables.instance.balanceData.Equipment.Upgrades
                                                 .coinsRewardMultipliers[equipmentUpgradeLevel]);

                        data.accumulatedExperienceReward +=
                            Mathf.FloorToInt(stepsToDo * DataTables.instance.balanceData.Equipment.Upgrades
                                                 .experienceRewardMultipliers[equipmentUpgradeLevel]);
                    }
                    // When the exercise gives no value for this stat, stepsToDo is 0 and nothing
                    // is added or counted.
                    base.CompleteSteps(stepsToDo);
                }
            }
            else
            {
                // Any other type logs an error and makes no progress.
                Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
            }
        }

        /// <summary>
        /// Completes a number of steps without equipment. This override always uses multiplier
        /// index 0. Steps are clamped to IterationsLeft, and zero or negative input does nothing.
        /// </summary>
        public override void CompleteSteps(int steps)
        {
            if (Completed)
            {
                Debug.LogError("Trying to call CompleteSteps for completed objective ");
                return;
            }


            steps = Math.Min(IterationsLeft, steps);
            if (steps > 0)
            {
                if (Type == VisitorQuestType.Exercise)
                {
                    // The product is floored once for all steps, not per step. Example: 3 steps ×
                    // 10 coins × 1.0 adds 30.
                    data.accumulatedCoinsReward +=
                        Mathf.FloorToInt(steps * data.exercise.profits.coins *
                                         DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[0]);

                    data.accumulatedExperienceReward +=
                        Mathf.FloorToInt(steps * data.exercise.profits.exp *
                                         DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[
                                             0]);
                    // Steps are counted only after the totals have been raised, the same order as
                    // the equipment overload.
                    base.CompleteSteps(steps);
                }
                else if (Type == VisitorQuestType.Stats)
                {
                    if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(ExerciseType,
                        out StatsObjectiveBalance statsObjectiveBalance))
                    {
                        data.accumulatedCoinsReward +=
                            Mathf.FloorToInt(steps * statsObjectiveBalance.coinsRewardMultiplier *
                                             DataTables.instance.balanceData.Equipment.Upgrades
                                                 .coinsRewardMultipliers[0]);

                        data.accumulatedExperienceReward +=
                            Mathf.FloorToInt(steps * statsObjectiveBalance.experienceRewardMultiplier *
                                             DataTables.instance.balanceData.Equipment.Upgrades
                                                 .experienceRewardMultipliers[0]);
                    }
                    else
                    {
                        data.accumulatedCoinsReward +=
                            Mathf.FloorToInt(steps * DataTables.instance.balanceData.Equipment.Upgrades
                                                 .coinsRewardMultipliers[0]);

                        data.accumulatedExperienceReward +=
                            Mathf.FloorToInt(steps * DataTables.instance.balanceData.Equipment.Upgrades
                                                 .experienceRewardMultipliers[0]);
                    }
                    base.CompleteSteps(steps);
                }
                else
                {
                    Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
                }
            }
        }

        /// <summary>
        /// Returns the cost to skip the rest of the objective, or 0 when no cost can be worked out.
        /// </summary>
        public int GetRemainingSkipCost(ISkipSettings skipSettings)
        {
            switch (Type)
            {
                case VisitorQuestType.Exercise:
                    // The Exercise cost comes from the strategy for the exercise's full duration
                    // in seconds, whatever IterationsLeft is.
                    var skipCost =
                        SkipStrategy.GetSkipCost(skipSettings, (float) data.exercise.duration.TotalSeconds);
                    // Yields 0 when the strategy returns no cost or the cost has no FitBucks part.
                    return skipCost?.FitBucks()?.Amount ?? 0;

                case VisitorQuestType.Stats:
                    if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
                        ExerciseType,
                        out StatsObjectiveBalance statsObjectiveBalance))
                    {
                        // The Stats cost is the per-step skip cost times the remaining iterations,
                        // floored. Example: 5 left × 1.5 gives 7.
                        return Mathf.FloorToInt(IterationsLeft * statsObjectiveBalance.skipCost);
                    }

                    // With no balance entry for this stat, execution falls through to the final
                    // return of 0.
                    break;

                default:
                    Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Estimates only the extra reward an upgraded piece of equipment adds over base rate. Null
        /// equipment or upgrade level 0 yields zero items.
        /// </summary>
        public QuestRewards CalculateEstimatedBonusRewardsForEquipment(Data.Estate.Info.IEquipmentInfo equipmentInfo)
        {
            if (equipmentInfo != null && equipmentInfo.upgradeLevel > 0)
            {
                return new QuestRewards(GetCoinsBonusRewardForEquipment(equipmentInfo),
                    GetExperienceBonusRewardForEquipment(equipmentInfo));
            }
            else
            {
                return new QuestRewards(new CurrencyQuestRewardItem<Coins>(0),
                    new ExpQuestRewardItem(0));
            }
        }

        /// <summary>
        /// Equipment fits only if it is usable and the objective is still open. For Exercise, one
        /// of the equipment's exercise ids must match this objective's exercise, and that
        /// exercise's tier must equal the given tier. For Stats, the tier is ignored and the
        /// equipment needs a positive value for the stat. Any other type returns false.
        /// </summary>
        public bool CanUseEquipment(Data.Estate.EstateType estateType, int tier)
        {
            if (estateType.isUsable && !Completed)
            {
                if (Type == VisitorQuestType.Exercise)
                {
                    foreach (var exerciseId in estateType.exercisesIds)
                    {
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

        /// <summary>
        /// Same checks as the overload above, except that no tier comparison is made.
        /// </summary>
        public bool CanUseEquipment(Data.Estate.EstateType estateType)
        {
            if (estateType.isUsable && !Completed)
            {
                if (Type == VisitorQuestType.Exercise)
                {
                    foreach (var exerciseId in estateType.exercisesIds)
                    {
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

        /// <summary>
        /// Coins at base rate for Exercise objectives: accumulated plus per-step coins ×
        /// IterationsLeft. Example: 30 + 10 × 2 gives 50. A Stats objective without a balance entry
        /// counts 1 coin per remaining iteration.
        /// </summary>
        private int GetBaseCoinsReward()
        {
            if (Type == VisitorQuestType.Exercise)
            {
                return data.accumulatedCoinsReward + data.exercise.profits.coins * IterationsLeft;
            }
            else if (Type == VisitorQuestType.Stats)
            {
                if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
                    ExerciseType,
                    out StatsObjectiveBalance statsObjectiveBalance))
                {
                    return data.accumulatedCoinsReward +
                           Mathf.FloorToInt(IterationsLeft * statsObjectiveBalance.coinsRewardMultiplier);
                }
                else
                {
                    return data.accumulatedCoinsReward + IterationsLeft;
                }
            }
            else
            {
                Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
                return 0;
            }
        }

        /// <summary>
        /// Branches on whether an exercise is set rather than on Type, so any objective with an
        /// exercise uses that exercise's profit. Otherwise it follows the same pattern as the coin
        /// calculation.
        /// </summary>
        private int GetBaseExperienceReward()
        {
            if (Exercise != null)
            {
                return data.accumulatedExperienceReward + data.exercise.profits.exp * IterationsLeft;
            }
            else if (Type == VisitorQuestType.Stats)
            {
                if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
                    ExerciseType,
                    out StatsObjectiveBalance statsObjectiveBalance))
                {
                    return data.accumulatedExperienceReward +
                           Mathf.FloorToInt(IterationsLeft * statsObjectiveBalance.experienceRewardMultiplier);
                }
                else
                {
                    return data.accumulatedExperienceReward + IterationsLeft;
                }
            }
            else
            {
                Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
                return 0;
            }
        }

        /// <summary>
        /// The bonus is the base amount × max(0, multiplier − 1), so multipliers at or below 1 give
        /// no bonus. Example: 10 coins at multiplier 1.5 gives floor(10 × 0.5) = 5. Exercise
        /// objectives get one step's worth, so the minimum equals the maximum.
        /// </summary>
        private CurrencyQuestRewardItem<Coins> GetCoinsBonusRewardForEquipment(Data.Estate.Info.IEquipmentInfo equipmentInfo)
        {
            if (Type == VisitorQuestType.Exercise)
            {
                if (IterationsLeft > 0 && CanUseEquipment(equipmentInfo.estateType, data.exercise.tier))
                {
                    int bonusReward = Mathf.FloorToInt(data.exercise.profits.coins *
                                                       Mathf.Max(0,
                                                           DataTables.instance.balanceData.Equipment.Upgrades
                                                               .coinsRewardMultipliers[equipmentInfo.upgradeLevel] -
                                                           1));

                    return new CurrencyQuestRewardItem<Coins>(0, bonusReward, bonusReward);
                }
            }
            else if (Type == VisitorQuestType.Stats)
            {
                // The tier argument 0 has no effect, because the Stats branch of CanUseEquipment
                // ignores the tier.
                if (IterationsLeft > 0 && CanUseEquipment(equipmentInfo.estateType, 0))
                {
                    var hasStatsObjectiveBalance = DataTables.instance.balanceData.Quests.VisitorQuests
                        .StatsObjectives.TryGetValue(ExerciseType, out StatsObjectiveBalance statsObjectiveBalance);

                    int minBonusReward = 0;
                    int maxBonusReward = 0;

                    // The range covers the lowest and highest stat value among the equipment's
                    // exercises, each capped at IterationsLeft. Enumerable.Min and Max throw if
                    // the equipment has no exercises.
                    int minIterations = Mathf.Min(IterationsLeft,
                        equipmentInfo.estateType.exercises.Min(x => x.stats.Get(ExerciseType)));
                    if (minIterations > 0)
                    {
                        // Example: 5 left, exercise stats of 2 and 8, multiplier 1.5 and stat
                        // multiplier 2 give a minimum of floor(2 × 0.5 × 2) = 2 and a maximum of
                        // floor(5 × 0.5 × 2) = 5.
                        minBonusReward = Mathf.FloorToInt(
                            minIterations *
                            Mathf.Max(0,
                                DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[
                                    equipmentInfo.upgradeLevel] - 1) *
                            (hasStatsObjectiveBalance ? statsObjectiveBalance.coinsRewardMultiplier : 1));
                    }

                    int maxIterations = Mathf.Min(IterationsLeft,
                        equipmentInfo.estateType.exercises.Max(x => x.stats.Get(ExerciseType)));
                    if (maxIterations > 0)
                    {
                        maxBonusReward = Mathf.FloorToInt(
                            maxIterations *
                            Mathf.Max(0,
                                DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[
                                    equipmentInfo.upgradeLevel] - 1) *
                            (hasStatsObjectiveBalance ? statsObjectiveBalance.coinsRewardMultiplier : 1));
                    }

                    return new CurrencyQuestRewardItem<Coins>(0, minBonusReward, maxBonusReward);
                }
            }
            else
            {
                Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
            }

            // Reached when no iterations are left, the equipment does not fit, or the type is
            // unknown.
            return new CurrencyQuestRewardItem<Coins>(0);
        }

        /// <summary>
        /// Mirrors the coin bonus using the experience multipliers, and branches on Type here,
        /// unlike GetBaseExperienceReward.
        /// </summary>
        private ExpQuestRewardItem GetExperienceBonusRewardForEquipment(Data.Estate.Info.IEquipmentInfo equipmentInfo)
        {
            if (Type == VisitorQuestType.Exercise)
            {
                if (IterationsLeft > 0 && CanUseEquipment(equipmentInfo.estateType, data.exercise.tier))
                {
                    int bonusReward = Mathf.FloorToInt(data.exercise.profits.exp *
                                                       Mathf.Max(0,
                                                           DataTables.instance.balanceData.Equipment.Upgrades
                                                               .experienceRewardMultipliers[
                                                                   equipmentInfo.upgradeLevel] -
                                                           1));

                    return new ExpQuestRewardItem(0, bonusReward, bonusReward);
                }
            }
            else if (Type == VisitorQuestType.Stats)
            {
                if (IterationsLeft > 0 && CanUseEquipment(equipmentInfo.estateType, 0))
                {
                    var hasStatsObjectiveBalance = DataTables.instance.balanceData.Quests.VisitorQuests
                        .StatsObjectives.TryGetValue(ExerciseType, out StatsObjectiveBalance statsObjectiveBalance);

                    int minBonusReward = 0;
                    int maxBonusReward = 0;

                    // The minimum and maximum iterations come from the equipment's exercises
                    // exactly as in the coin bonus, so an empty exercise list throws here too.
                    int minIterations = Mathf.Min(IterationsLeft,
                        equipmentInfo.estateType.exercises.Min(x => x.stats.Get(ExerciseType)));
                    if (minIterations > 0)
                    {
                        minBonusReward = Mathf.FloorToInt(
                            minIterations *
                            Mathf.Max(0,
                                DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[
                                    equipmentInfo.upgradeLevel] - 1) *
                            (hasStatsObjectiveBalance ? statsObjectiveBalance.experienceRewardMultiplier : 1));
                    }

                    int maxIterations = Mathf.Min(IterationsLeft,
                        equipmentInfo.estateType.exercises.Max(x => x.stats.Get(ExerciseType)));
                    if (maxIterations > 0)
                    {
                        maxBonusReward = Mathf.FloorToInt(
                            maxIterations * Mathf.Max(0,
                                DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[
                                    equipmentInfo.upgradeLevel] - 1) *
                            (hasStatsObjectiveBalance ? statsObjectiveBalance.experienceRewardMultiplier : 1));
                    }

                    return new ExpQuestRewardItem(0, minBonusReward, maxBonusReward);
                }
            }
            else
            {
                Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
            }

            // Zero experience is returned when no iterations are left, the equipment does not fit,
            // or the type is unknown.
            return new ExpQuestRewardItem(0);
        }

        /// <summary>
        /// Base-rate coins for the iterations already done, with no upgrade multiplier. The only
        /// caller is the constructor, which uses it to rebuild totals.
        /// </summary>
        private int CompatGetRewardCoinsForDoneIterations()
        {
            if (Type == VisitorQuestType.Exercise)
            {
                return data.exercise.profits.coins * IterationsDone;
            }
            else if (Type == VisitorQuestType.Stats)
            {
                if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
                    ExerciseType,
                    out StatsObjectiveBalance statsObjectiveBalance))
                {
                    // Example: 4 done × stat multiplier 2.5 gives 10.
                    return Mathf.FloorToInt(IterationsDone * statsObjectiveBalance.coinsRewardMultiplier);
                }
                else
                {
                    // With no balance entry, each done iteration counts as 1 coin.
                    return IterationsDone;
                }
            }
            else
            {
                Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
                return 0;
            }
        }

        /// <summary>
        /// Experience counterpart of the method above. Like GetBaseExperienceReward, it branches on
        /// whether an exercise is set.
        /// </summary>
        private int CompatGetRewardExpForDoneIterations()
        {
            if (Exercise != null)
            {
                return data.exercise.profits.exp * IterationsDone;
            }
            else if (Type == VisitorQuestType.Stats)
            {
                if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
                    ExerciseType,
                    out StatsObjectiveBalance statsObjectiveBalance))
                {
                    return Mathf.FloorToInt(IterationsDone * statsObjectiveBalance.experienceRewardMultiplier);
                }
                else
                {
                    // With no balance entry, each done iteration counts as 1 experience.
                    return IterationsDone;
                }
            }
            else
            {
                Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
                return 0;
            }
        }
    }
}
