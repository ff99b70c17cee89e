using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest.Types;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    /// <summary>
    /// Only members marked for JSON are serialized; the quest's state lives in data, and the rest
    /// is injected or derived.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class DailyQuest : BaseQuestLogic<DailyQuest, DailyQuestData>, ISkippable, ITimedProcess
    {
        [Inject] public IDailyQuestsTimeOutProvider TimeOutProvider { get; set; }
        [Inject] public LogicQuests LogicQuests { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public ISkipStrategy SkipStrategy { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }
        [Inject] public IDateTime DateTime { get; set; }

        public override QuestRewards Reward
        {
            get
            {
                // Coins and experience always form the base reward; resources are added on top and
                // modifiers run last.
                var coinCurrencyReward = new QuestRewards(new CurrencyQuestRewardItem<Coins>(data.rewardCoins), new ExpQuestRewardItem(data.rewardExp));

                foreach (var rewardStorablePair in RewardResource)
                {
                    // Unknown storable types are skipped, so they never reach the reward shown or
                    // granted.
                    if (rewardStorablePair.Key.IsUnknown) continue;
                    coinCurrencyReward +=
                        new QuestRewards(new ResourceQuestRewardItem(rewardStorablePair.Key, rewardStorablePair.Value));
                }

                // Modifiers apply to the whole sum, so a bonus can scale coins, experience and
                // resources together.
                return ApplyBonusesToObjectiveReward(coinCurrencyReward);
            }
        }

        public int Grade
        {
            get => data.Grade;
            set => data.Grade = value;
        }

        public virtual Sprite SecondaryIcon { get; }
        public virtual GameObject Preview { get; }

        public override Dictionary<StorableType, int> RewardResource => data.rewardResource;
        public override int IterationsGoal => data.iterationsGoal;
        public int RelatedId => data.relatedId;
        public Exercise Exercise => data.exercise;
        public EstateType Equipment => data.equipment;
        public float Complexity => data.complexity;
        public string SkipContextTag => "DailyQuest";
        /// <summary>
        /// With no timer there is no cooldown to skip, so skipping is unavailable.
        /// </summary>
        public SkipMode SkipMode => Timer == null ? SkipMode.Unable : SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);
        /// <summary>
        /// Per-quest settings win when set; assigning null falls back to the shared daily quest
        /// settings.
        /// </summary>
        public ISkipSettings SkipSettings { get => customSkipSettings ?? LogicQuests.DailyQuests.QuestSkipSettings; set => customSkipSettings = value; }
        /// <summary>
        /// EndTime is rebuilt from the remaining seconds on every read, so it holds steady only
        /// while the timer ticks in step with UtcNow.
        /// </summary>
        public DateTime EndTime => Timer != null ? DateTime.UtcNow + TimeSpan.FromSeconds(Timer.SecondsToFinish) : DateTime.MinValue;
        public float TotalTime => Timer?.SecondsTotal ?? 0f;
        public float TimeLeft => Timer?.SecondsToFinish ?? 0f;
        /// <summary>
        /// Null cost means there is nothing to pay for, because there is no running cooldown.
        /// </summary>
        public ItemPrice SkipCost => Timer != null ? SkipStrategy.GetSkipCost(SkipSettings, TimeLeft) : null;

        /// <summary>
        /// An empty array lets the reward loop run with no null check when no modifiers are passed.
        /// </summary>
        private readonly IQuestRewardModifier<DailyQuest>[] rewardModifiers = new IQuestRewardModifier<DailyQuest>[0];

        /// <summary>
        /// Maps the stored type to its concrete quest; a type with no case here throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DailyQuest Create(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null)
        {
            switch (data.dailyQuestType)
            {
                case DailyQuestType.Stats:
                    return new StatsDailyQuest(data, modifiers);
                case DailyQuestType.Exercise:
                    return new ExerciseDailyQuest(data, modifiers);
                case DailyQuestType.ExerciseTier:
                    return new ExerciseTierDailyQuest(data, modifiers);
                case DailyQuestType.ExerciseTotal:
                    return new ExerciseTotalDailyQuest(data, modifiers);
                case DailyQuestType.Equipment:
                    return new EquipmentDailyQuest(data, modifiers);
                case DailyQuestType.VisitorQuest:
                    return new VisitorDailyQuest(data, modifiers);
                case DailyQuestType.BackPack:
                    return new BackPackDailyQuest(data, modifiers);
                case DailyQuestType.ClaimDailyReward:
                    return new DailyBonusDailyQuest(data, modifiers);
                case DailyQuestType.VideoAd:
                    return new VideoAdDailyQuest(data, modifiers);
                case DailyQuestType.BuyEquip:
                    return new BuyEquipDailyQuest(data, modifiers);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected DailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data)
        {
            if (modifiers != null)
            {
                rewardModifiers = modifiers;
            }
        }

        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);

            // A timer restored from a save is not yet registered for ticks, so it is subscribed
            // again after load.
            if (Timer != null)
            {
                StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.
                    Send(this);
            }

            // A claimed quest without a timer would never start its cooldown, so time-out is
            // forced to move it on.
            if (data.timer == null && Claimed)
            {
                Debug.LogWarning("DailyQestLogic - OnPostLoad: no timer in claimed quest. Trying to recreate");
                OnTimeRunOut();
            }
        }
        
        public override void CompleteStep()
        {
            // The debug booster jumps ahead by 100 steps, except for backpack quests.
            if (DebugHacks.questsBooster && DailyQuestType != DailyQuestType.BackPack)
            {
                base.CompleteSteps(100);
            }
            else
            {
                base.CompleteStep();
            }
        }
        
        public override void CompleteSteps(int steps)
        {
            if (DebugHacks.questsBooster && DailyQuestType != DailyQuestType.BackPack)
            {
                base.CompleteSteps(100);
            }
            else
            {
                base.CompleteSteps(steps);
            }
        }

        protected override void OnClaim()
        {
            // Grade rises once per claim, before the cooldown timer is made for the next round.
            data.Grade++;
            // The cooldown is read from the provider here; backpack quests get zero.
            data.timer = new TimerFloat(TimeOutProvider.GetTimeOutAfter(this));

            StaticEvent<CompleteDailyActivity.Delegate>.Send();
            StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
        }

        protected override void OnTimeRunOut()
        {
            base.OnTimeRunOut();

            StaticEvent<UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
        }

        public abstract DailyQuestType DailyQuestType { get; }

        public abstract string Title { get; }

        public abstract Sprite Icon { get; }

        public abstract QuestHintResult PerformHint();

        private ISkipSettings customSkipSettings;

        private QuestRewards ApplyBonusesToObjectiveReward(QuestRewards accumulatedResult)
        {
            foreach (var rewardModifier in rewardModifiers)
            {
                accumulatedResult = rewardModifier.ApplyChangeIfNecessaryTo(this, accumulatedResult);
            }

            return accumulatedResult;
        }

        /// <summary>
        /// Skip flow: ask the strategy, then move the timer forward by all or part of the time
        /// left, then save.
        /// </summary>
        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            if (Timer == null)
                return SkipResult.Failed;

            // Settings passed to this call apply only to it and do not replace SkipSettings.
            var usedSettings = customSettings ?? SkipSettings;
            // Time left is taken before the await, so a reduction is based on the value the
            // strategy was asked about.
            var originalTimeLeft = TimeLeft;
            var skipResult = await SkipStrategy.TrySkipAsync(usedSettings, originalTimeLeft, SkipContextTag);

            switch (skipResult)
            {
                case SkipResult.Failed:
                    Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
                    return SkipResult.Failed;
                case SkipResult.Skipped:
                    Timer.FastForward(Timer.SecondsToFinish);
                    // A brief wait follows a full skip, letting the timer's run-out take effect
                    // before saving.
                    await 0.1f;
                    break;
                case SkipResult.TimeReduced:
                    // With a SkipRatio of 0.5 and 600 seconds left, the timer moves 300 seconds
                    // forward.
                    Timer.FastForward(usedSettings.SkipRatio * originalTimeLeft);
                    break;
            }

            // Failed skips return early, so a save is only asked for after the timer has moved.
            SaveRequested.Dispatch(SaveType.OnThisFrame);

            return skipResult;
        }

        public void TryDelete()
        {
            data.deleted = true;
            // Discarding sets its own cooldown on both the live timer and the saved data, so it
            // survives a reload.
            Timer = data.timer = new TimerFloat(TimeOutProvider.GetTimeOutAfterDelete(this));

            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }
    }
}
