/*
 * Runs one visitor's quest: it holds that visitor's exercise and stats objectives, passes each
 * finished exercise step to them, and works out the quest reward. A reward starts from the base
 * coins and experience, then gets a fractional coin bonus, the stored coin multiplier and any
 * modifiers, in that order. When the visitor is kicked, a regeneration timer is started with a
 * length set by the player's level, the objectives are removed through a callback, the visitor id
 * is cleared, and the quest subscribes to time updates. Skipping or shortening that timer goes
 * through the injected skip strategy, and a save is requested afterwards. Objectives built in the
 * constructors are only injected in PostConstruct, once Binder has been set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using EventSystem = GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Quests.Visitor
{
    /// <summary>
    /// The ISkippable and ITimedProcess members read a null Timer as no running regeneration:
    /// SkipMode is Immediate, TimeLeft and TotalTime are 0, SkipCost is null and EndTime is
    /// MinValue.
    /// </summary>
    public class VisitorQuestLogic : BaseQuestLogicWithObjectives<VisitorQuestLogic,
        VisitorQuestData, VisitorQuestObjectiveLogic, VisitorQuestObjectiveData>,
        ISkippable, ITimedProcess
    {
        // CALLBACKS -----------------------------------------------------------------------
        public RemoveObjectives_Delegate RemoveObjectives_Callback;

        // INJECTS -------------------------------------------------------------------------
        [Inject] public IPlayerProfileManager PlayerProfile { private get; set; }
        [Inject] public SaveRequested SaveRequested { private get; set; }
        [Inject] public strange.extensions.injector.api.IInjectionBinder Binder { private get; set; }
        [Inject] public ISkipStrategy SkipStrategy { set; private get; }
        [Inject] public LogicQuests LogicQuests { private get; set; }
        [Inject] public IDateTime DateTime { private get; set; }

        //  PROPERTIES -------------------------------------------------------------------------

        /// <summary>
        /// Quest reward fro completing Visitor quest
        /// also includes reward for completing objectives (it is a sum of reward for all objectives)
        /// </summary>
        public override QuestRewards Reward
        {
            get
            {
                // Only the base rewards are used here, with no per-objective estimates (unlike
                // CalculateEstimatedRewardsForEquipment). The active multiplier is part of the
                // bonus chain, so this value already includes it once ActivateCoinsMultiplier has
                // run.
                var accumulatedResult = new QuestRewards(GetBaseCoinsReward(), GetBaseExperienceReward());
                return ApplyBonusesToObjectiveReward(accumulatedResult);
            }
        }
        public int VisitorId { get { return data.visitorId; } }
        public bool IsSimpleExcercises { get { return GetIsSimpleExercises(); } }
        public bool IsSimpleEquipment { get { return GetIsSimpleEquip(); } }
        public int TrainerExp { get { return GetTrainerExp(); } }
        public int TrainerLevel { get { return GetTrainerLevel(); } }

        /// <summary>
        /// Supplies the fraction of extra coins used by ApplyBonusesToObjectiveReward; Claim sets
        /// it back to null.
        /// </summary>
        public Func<float> GetCoinsBonusDelegate { get; set; }

        /// <summary>
        /// With no delegate the bonus is 0, so the bonus coin step is skipped.
        /// </summary>
        public float AdditionalCoinsBonus => GetCoinsBonusDelegate?.Invoke() ?? 0;

        // ISkippable interface -------------------------------------------------------------
        public string SkipContextTag => "Visitor";
        public SkipMode SkipMode => (Timer != null) ? SkipStrategy.GetSkipMode(SkipSettings, TimeLeft) : SkipMode.Immediate;

        public ISkipSettings SkipSettings
        {
            // Custom settings take priority; assigning null brings back the default settings from
            // LogicQuests.
            get { return customSkipSettings ?? LogicQuests.visitorQuests.RegenQuestSkipSettings; }
            set { customSkipSettings = value; }
        }
        // ITimedProcess interface -----------------------------------------------------------
        public DateTime EndTime
        {
            // The injected DateTime property hides the System type inside this class, so the
            // fallback names System.DateTime in full. The end time is recomputed from the injected
            // clock on every read.
            get { return (Timer != null) ? DateTime.UtcNow + TimeSpan.FromSeconds(Timer.SecondsToFinish) : System.DateTime.MinValue; }
        }
        public float TotalTime { get { return Timer?.SecondsTotal ?? 0; } }
        public float TimeLeft { get { return Timer?.SecondsToFinish ?? 0; } }
        // CachedObjects -------------------------------------------------------------------
        public ItemPrice SkipCost
        {
            get { return (Timer != null) ? SkipStrategy.GetSkipCost(SkipSettings, TimeLeft) : null; }
        }

        // PRIVATE FIELDS ------------------------------------------------------------------
        private readonly IQuestRewardModifier<VisitorQuestLogic>[] rewardModifiers = new IQuestRewardModifier<VisitorQuestLogic>[0];
        private ISkipSettings customSkipSettings;

        // CONSTRUCTORS --------------------------------------------------------------------
        public VisitorQuestLogic(VisitorQuestData visitorQuestData,
            IQuestRewardModifier<VisitorQuestLogic>[] modifiers = null)
            : base(visitorQuestData)
        {
            // Passing null keeps the empty default, so no modifiers are applied.
            if (modifiers != null)
            {
                rewardModifiers = modifiers;
            }
        }

        public VisitorQuestLogic(VisitorQuestData visitorQuestData,
            VisitorQuestObjectiveData[] objectivesData,
            IQuestRewardModifier<VisitorQuestLogic>[] modifiers = null) :
            this(visitorQuestData, modifiers)
        {
            if (objectivesData == null || objectives == null)
                return;
            for (int i = 0; i < objectivesData.Length; ++i)
            {
                // At most three objectives are built; any extra data is dropped and then reported
                // with a stack trace below.
                if (i >= 3)
                    break;
                // These objectives are not injected here, because Binder is only set after
                // construction; PostConstruct injects them.
                var logic = new VisitorQuestObjectiveLogic(objectivesData[i]);
                AddObjective(logic);
            }
            if (objectivesData.Length > 3)
            {
                Debug.LogErrorFormat("VisitorQuestLogic : trying to construct with {0} objectives. {1}",
                    objectivesData.Length, UnityEngine.StackTraceUtility.ExtractStackTrace());
            }
        }

        // INIT -----------------------------------------------------------------------------
        [PostConstruct]
        public void PostConstruct()
        {
            if (objectives == null)
                return;
            foreach (var o in objectives)
            {
                // Injects the objectives created by the constructor, which could not be injected
                // while the object was being built.
                Binder.injector.Inject(o);
            }
        }

        public virtual void AddObjective(VisitorQuestObjectiveData objectiveData)
        {
            // With three objectives already present, the data is ignored and a warning is logged.
            // For example, a fourth call adds nothing.
            if (Objectives.Count < 3)
            {
                var logic = new VisitorQuestObjectiveLogic(objectiveData);
                // Objectives added after construction are injected right away, since Binder is
                // available by then.
                Binder.injector.Inject(logic);
                AddObjective(logic);
            }
            else
            {
                Debug.LogWarningFormat("VisitorQuestLogic : trying to add more than 3 objectives {0}",
                    UnityEngine.StackTraceUtility.ExtractStackTrace());
            }
        }

        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            // Only a quest whose regeneration timer was restored subscribes to time updates again
            // after loading.
            if(Timer != null)
            {
                EventSystem.StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
            }
        }

        public override bool Claim()
        {
            if (base.Claim())
            {
                // Clearing the delegate means later Reward reads no longer add the extra coin
                // bonus.
                GetCoinsBonusDelegate = null;
                return true;
            }
            return false;
        }

        // PUBLIC METHODS -------------------------------------------------------------------

        public void CompleteStep(Exercise exercise, int equipmentUpgradeLevel)
        {
            // Each step goes to at most one Exercise objective and one Stats objective: the first
            // of each type in list order whose CanUseEquipment accepts the exercise's equipment
            // and tier. If two Stats objectives both accept it, only the first one advances.
            var completedStats = false;
            var completedExercise = false;
            foreach (var objective in objectives)
            {
                if (completedStats && completedExercise)
                {
                    break;
                }
                if (objective.Type == VisitorQuestType.Exercise && completedExercise == false)
                {
                    if (objective.CanUseEquipment(exercise.equipment, exercise.tier))
                    {
                        objective.CompleteSteps(exercise, equipmentUpgradeLevel);
                        completedExercise = true;
                    }
                }
                else if (objective.Type == VisitorQuestType.Stats && completedStats == false)
                {
                    if (objective.CanUseEquipment(exercise.equipment, exercise.tier))
                    {
                        objective.CompleteSteps(exercise, equipmentUpgradeLevel);
                        completedStats = true;
                    }
                }
            }

            // No accepting objective of either type means the step was lost, so it is logged as an
            // error.
            if (completedStats == false && completedExercise == false)
            {
                Debug.LogError("ACHTUNG: VisitorQuestLogic can't complete step");
            }
        }

        /// <summary>
        /// True as soon as any objective accepts the equipment and tier; with no objectives it is
        /// false.
        /// </summary>
        public bool CanUseEquipment(EstateType estateType, int tier)
        {
            foreach (var objective in objectives)
            {
                if(objective.CanUseEquipment(estateType, tier))
                    return true;
            }
            return false;
        }

        public bool CanUseEquipment(EstateType estateType)
        {
            foreach (var objective in objectives)

            {
                // The same check as above, without a tier.
                if (objective.CanUseEquipment(estateType))
                    return true;
            }

            return false;
        }

        public void OnVisitorKick()
        {
            const int regenTime_60_sec = 60;
            const int regenTime_10_min = 10 * 60;
            const int regenTime_20_min = 20 * 60;
            const int regenTime_30_min = 30 * 60;

            int level = PlayerProfile.level;

            // Level tiers: 8 or below gives 60 s, 9 to 11 gives 10 min, 12 to 15 gives 20 min, and
            // above that 30 min. For example, level 12 gives 1200 seconds.
            if (level <= 8)
                Timer = new TimerFloat(regenTime_60_sec);
            else if (level <= 11)
                Timer = new TimerFloat(regenTime_10_min);
            else if (level <= 15)
                Timer = new TimerFloat(regenTime_20_min);
            else
                Timer = new TimerFloat(regenTime_30_min);

            // The owner has to set this callback to remove the objectives; without it the
            // objectives stay and an error is logged.
            if (RemoveObjectives_Callback != null)
                RemoveObjectives_Callback(this);
            else
                Debug.LogError("RemoveObjectives_Callback == null");

            // After this the quest has no visitor, which HasUncompletedExerciseOnEquipment relies
            // on.
            data.visitorId = PersonData.InvalidId; // do not remove this line

            // Starts time updates for the new timer; OnTimeRunOut sends the matching unsubscribe.
            EventSystem.StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
        }

        //ISkippable interface-using for quest quickfinish
        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            // With no regeneration running there is nothing to skip, so the strategy is never
            // asked.
            if (Timer == null)
            {
                return SkipResult.Failed;
            }
            var currentSkipSettings = customSettings ?? SkipSettings;
            // Time left is captured before the await, so a time reduction uses the amount that was
            // quoted rather than what remains after the await.
            var currentSkipTimeLeft = TimeLeft;
            var tryResult = await SkipStrategy.TrySkipAsync(currentSkipSettings, currentSkipTimeLeft, SkipContextTag);
            switch (tryResult)
            {
                case SkipResult.Failed:
                    Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
                    return SkipResult.Failed;
                case SkipResult.Skipped:
                    // A full skip removes the whole quest from the visitor quest list.
                    LogicQuests.visitorQuests.RemoveQuest(this);
                    break;
                case SkipResult.TimeReduced:
                    // Fast-forwards by SkipRatio times the captured time left. For example, a
                    // ratio of 0.5 with 600 s left moves the timer 300 s ahead.
                    Timer.FastForward(currentSkipSettings.SkipRatio * currentSkipTimeLeft);
                    break;
            }

            // Both Skipped and TimeReduced request a save this frame; Failed returns earlier
            // without saving.
            SaveRequested.Dispatch(SaveType.OnThisFrame);
            return tryResult;
        }

        public QuestRewards CalculateEstimatedRewardsForEquipment(IEquipmentInfo equipmentInfo)
        {
            var accumulatedResult = new QuestRewards(GetBaseCoinsReward(), GetBaseExperienceReward());
            // Per-objective estimates are only added while the quest is not yet completed; after
            // that only the base rewards and the bonus chain count.
            if (Completed == false)
            {
                foreach (var objective in objectives)
                {
                    var objBonus = objective.CalculateEstimatedBonusRewardsForEquipment(equipmentInfo);
                    accumulatedResult = accumulatedResult + objBonus;
                }
            }

            return ApplyBonusesToObjectiveReward(accumulatedResult);
        }
        
        public bool HasUncompletedExerciseOnEquipment(int equipId)
        {
            // A visitor id of -1 means no visitor is attached, so no exercise can be pending.
            if (VisitorId == -1)
                return false;
            
            foreach (var q in Objectives)
            {
                if (q.Type == VisitorQuestType.Exercise && q.Completed == false)
                {
                    if (q.Exercise.equipment.id == equipId)
                        return true;
                }
            }

            return false;
        }

		public void ActivateCoinsMultiplier()
		{
            // Stores 2 or 0 in the quest data, and ApplyBonusesToObjectiveReward reads it back for
            // every later reward calculation.
            data.activeCoinsMultiplier = GetPossibleCoinsMultiplier();
        }

        public float GetPossibleCoinsMultiplier()
        {
            var doubleCoinsData = DataTables.instance.RewardedVideosPlacements.DoubleCoins;
            bool strictQuestGenerationRules = PlayerProfile.level >= doubleCoinsData.MinLevel;
            if (strictQuestGenerationRules)
            {
                // This reads Reward, which already includes any active multiplier and the bonus
                // coins.
                var coinsReward = Reward.coins;
                // Uses the largest possible coin amount. For example, a base of 40 plus a bonus
                // max of 70 gives 110, which qualifies if MinCoinsToStart is 100.
                var potentialReward = coinsReward.BaseReward.Amount + coinsReward.BonusMaxReward;
                if (potentialReward >= doubleCoinsData.MinCoinsToStart)
                {
                    return 2f;
                }
            }

            // A level below MinLevel or too few potential coins gives 0, which the bonus chain
            // treats as no multiplier.
            return 0f;
        }

        public float GetActiveCoinsMultiplier()
        {
            return data.activeCoinsMultiplier;
        }

        // PRIVATE METHODS -------------------------------------------------------------------
        protected override void OnTimeRunOut()
        {
            base.OnTimeRunOut();
            // Stops time updates that were started by OnVisitorKick or OnPostLoad.
            EventSystem.StaticEvent<UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
        }

        private QuestRewards ApplyBonusesToObjectiveReward(QuestRewards accumulatedResult)
        {
            var censorCoinsBonus = AdditionalCoinsBonus;
            if (censorCoinsBonus > 0)
            {
                // The extra coins are a fraction of base plus bonus, floored. For example, base
                // 100, bonus 20 to 50 and a fraction of 0.1 give a min of 12 and a max of 15.
                int censorCoinsMin = (int) Math.Floor((accumulatedResult.coins.BaseReward.Amount + accumulatedResult.coins.BonusMinReward) * censorCoinsBonus);
                int censorCoinsMax = (int) Math.Floor((accumulatedResult.coins.BaseReward.Amount + accumulatedResult.coins.BonusMaxReward) * censorCoinsBonus);
                if (censorCoinsMin > 0 || censorCoinsMax > 0)
                {
                    // The extra coins are added as a bonus range with a base of 0, so only the
                    // bonus range grows.
                    var censorCoinsReward = new CurrencyQuestRewardItem<Coins>(new Coins(0), censorCoinsMin, censorCoinsMax);
                    accumulatedResult = new QuestRewards(accumulatedResult.coins + censorCoinsReward, accumulatedResult.experience);
                }
            }

            var coinsMultipler = GetActiveCoinsMultiplier();
            // Runs after the bonus coins, so the multiplier also scales those extra coins.
            if (coinsMultipler > 0)
            {
                accumulatedResult = new QuestRewards(
                    GetActiveCoinsReward(accumulatedResult.coins, coinsMultipler),
                    accumulatedResult.experience);
            }

            foreach (var rewardModifier in rewardModifiers)
            {
                // Modifiers run in array order, and each one gets the result of the one before.
                accumulatedResult = rewardModifier.ApplyChangeIfNecessaryTo(this, accumulatedResult);
            }

            return accumulatedResult;
        }

        private bool GetIsSimpleExercises()
        {
            // Only Exercise objectives are checked; with none of them the result is true.
            foreach (var objective in Objectives)
            {
                if (objective.Type == VisitorQuestType.Exercise)
                {
                    if (objective.Exercise.IsSimple() == false)
                        return false;
                }
            }
            return true;
        }

        private bool GetIsSimpleEquip()
        {
            // The same rule as GetIsSimpleExercises, applied to the exercises' equipment.
            foreach (var objective in Objectives)
            {
                if (objective.Type == VisitorQuestType.Exercise)
                {
                    if (objective.Exercise.IsEquipSimple() == false)
                        return false;
                }
            }
            return true;
        }

        private int GetTrainerLevel()
        {
            // Stats objectives count as 0. Enumerable.Max throws on an empty sequence, so at least
            // one objective must be present.
            return Objectives.Max(o => o.Type == VisitorQuestType.Exercise
                ? o.Exercise.equipment.trainerLevelRequirement
                : 0);
        }

        private int GetTrainerExp()
        {
            // Starts at 1. Exercise minutes are summed as doubles and truncated only once at the
            // end.
            double expGainedFromExercise = 1;
            int expGainedFromStats = 0;
            foreach (var objective in Objectives)
            {
                switch (objective.Type)
                {
                    case VisitorQuestType.Exercise:
                        // For example, exercises of 2.5 and 3 minutes give 1 + 5.5 = 6.5, which
                        // becomes 6 on return.
                        expGainedFromExercise += objective.Exercise.duration.TotalMinutes;
                        break;
                    case VisitorQuestType.Stats:
                        int deltaObjStat = objective.IterationsGoal;
                        // All four known types add their iteration goal the same way; any other
                        // type logs an error and adds nothing.
                        switch (objective.ExerciseType)
                        {
                            case ExerciseType.Arms:
                                expGainedFromStats += deltaObjStat;
                                break;
                            case ExerciseType.Cardio:
                                expGainedFromStats += deltaObjStat;
                                break;
                            case ExerciseType.Legs:
                                expGainedFromStats += deltaObjStat;
                                break;
                            case ExerciseType.Torso:
                                expGainedFromStats += deltaObjStat;
                                break;
                            default:
                                Debug.LogError("GetTrainerExp IMPOSIBRU !!!");
                                break;
                        }
                        break;
                }
            }

            // For example, 6.5 minutes from exercises plus stats goals of 10 returns 16.
            return (int) expGainedFromExercise + expGainedFromStats;
        }

        private static CurrencyQuestRewardItem<Coins> GetActiveCoinsReward(CurrencyQuestRewardItem<Coins> reward, float activeCoinsMultiplier)
        {
            // Base, min bonus and max bonus are each scaled and floored. For example, a multiplier
            // of 2 turns base 55 and bonus 10 to 25 into 110 and 20 to 50.
            if(activeCoinsMultiplier > 0)
            {
                return new CurrencyQuestRewardItem<Coins>(
                    new Coins((int)Math.Floor(reward.BaseReward.Amount * activeCoinsMultiplier)),
                    (int)Math.Floor(reward.BonusMinReward * activeCoinsMultiplier),
                    (int)Math.Floor(reward.BonusMaxReward * activeCoinsMultiplier));
            }

            return reward;
        }
    }
}
