/*
 * Serves as the shared base for every daily quest kind, built from `DailyQuestData`; `Create`
 * picks the concrete subclass from the stored quest type. The reward starts as coins plus
 * experience, except the `DailyQuest` kind, which gets resource items instead, and every reward is
 * then passed through the injected modifiers in order. Claiming starts a refresh timer whose
 * length grows with player level and subscribes the quest to time updates. When that timer runs
 * out, the quest unsubscribes again. While the timer runs it can be skipped through the injected
 * skip strategy, which fast-forwards the timer and asks for a save.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.PlayerProfile;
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
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    [JsonObject(MemberSerialization = MemberSerialization.OptOut)]
    public abstract class DailyQuest : BaseQuestLogic<DailyQuest, DailyQuestData>, ISkippable
    {
        /// <summary>
        /// These bound the refresh timer set on claim: it starts at the minimum, grows by one step
        /// per level above 3, and is capped at the maximum.
        /// </summary>
        private static   float timeToRefreshQuestMax  = 3600f;
        private static   float timeToRefreshQuestStep = 300f; // for every player level
        private static   float timeToRefreshQuestMin  = 0;

        public abstract DailyQuestType DailyQuestType { get; }

        [Inject]
        public LogicQuests LogicQuests { get; set; }

        /// <summary>
        /// The empty default lets the reward loop run zero times when no modifiers are passed.
        /// </summary>
        private readonly IQuestRewardModifier<DailyQuest>[] rewardModifiers = new IQuestRewardModifier<DailyQuest>[0];

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public ISkipStrategy SkipStrategy { get; set; }

        [Inject]
        public SaveRequested SaveRequested { get; set; }

        protected DailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data)
        {
            if (modifiers != null)
            {
                rewardModifiers = modifiers;
            }
        }

        public override QuestRewards Reward
        {
            get
            {
                // The default reward for every kind except `DailyQuest`.
                var r = new QuestRewards(new CurrencyQuestRewardItem<Coins>(data.rewardCoins),
                                         new ExpQuestRewardItem(data.rewardExp));

                if (DailyQuestType == DailyQuestType.DailyQuest)
                {
                    // For the `DailyQuest` kind, the coins and experience reward is discarded
                    // entirely. It is replaced by one unit of the data's reward resource plus two
                    // of `Equip_01`.
                    r = new QuestRewards(new ResourceQuestRewardItem(RewardResource, 1));
                    r += new QuestRewards(new ResourceQuestRewardItem(ResourceType.Equip_01, 2));
                }

                return ApplyBonusesToObjectiveReward(r);
            }
        }

        public virtual GameObject Preview { get; }

        public abstract string Title { get; }

        public abstract Sprite Icon { get; }

        public override ResourceType RewardResource => data.rewardResource;

        public override int IterationsGoal => data.iterationsGoal;

        public int RelatedId => data.relatedId;

        public Exercise Exercise => data.exercise;

        public EstateType Equipment => data.equipment;

        public float Complexity => data.complexity;

        #region ISkippable

        public string SkipContextTag => "DailyQuest";

        /// <summary>
        /// Skipping is disabled whenever no timer is running, that is, before claim or after the
        /// timer is cleared.
        /// </summary>
        public SkipMode SkipMode => Timer == null ? SkipMode.Disabled : SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);

        public ISkipSettings SkipSettings
        {
            // A custom value set here wins; assigning null falls back to the shared daily-quest
            // settings.
            get => customSkipSettings ?? LogicQuests.DailyQuests.QuestSkipSettings;
            set => customSkipSettings = value;
        }

        /// <summary>
        /// Gives an estimate measured from the current UTC time, so it moves with each read. It is
        /// `MinValue` when there is no timer.
        /// </summary>
        public DateTime EndTime => Timer == null ? DateTime.MinValue : DateTime.UtcNow.Add(TimeSpan.FromSeconds(Timer.SecondsToFinish));

        public float TotalTime => Timer?.SecondsTotal ?? 0f;

        public float TimeLeft => Timer?.SecondsToFinish ?? 0f;

        /// <summary>
        /// With no timer there is nothing to pay for, so the cost is null.
        /// </summary>
        public Cost SkipCost => Timer == null ? null : SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);

        /// <param name="customSettings">If null it will use default SkipSettings from LogicQuests.DailyQuests</param>
        /// <returns>Skipped - when time reduced to zero; TimeReduced - time is not zero, or Failed</returns>
        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            if (Timer == null)
            {
                return SkipResult.Failed;
            }

            var actualSettings = customSettings ?? SkipSettings;
            // The remaining time is captured before the await, so a partial reduction is computed
            // from the value the player was shown.
            var timeLeft       = TimeLeft;

            var result = await SkipStrategy
                   .TrySkipAsync(actualSettings,
                                 timeLeft,
                                 SkipContextTag);

            switch (result)
            {
                case SkipResult.NotAllowed:
                    // `NotAllowed` is reported to callers as `Failed` and returns before the save
                    // below.
                    Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
                    return SkipResult.Failed;

                case SkipResult.Skipped:
                    // Fast-forwarding by the full remaining time finishes the timer.
                    Timer.FastForward(Timer.SecondsToFinish);

                    //not perfect solution, but let there be no BaseCompletion.Claim() thinks that the quest is not completed
                    await 0.1f;

                    break;

                //Not skipped yet
                case SkipResult.TimeReduced:
                    // Only part of the time is removed. For example, with `SkipRatio` 0.5 and 600
                    // s left, the timer advances 300 s.
                    Timer.FastForward(actualSettings.SkipRatio * timeLeft);
                    break;
            }

            // Every result that reaches here asks for a save this frame, including any result the
            // switch does not handle.
            SaveRequested.Dispatch(SaveType.OnThisFrame);
            return result;
        }

        private ISkipSettings customSkipSettings;

        #endregion ISkippable

        /// <summary>
        /// The `DailyQuest` type maps to `BackPackDailyQuest`; any type not listed throws
        /// `ArgumentOutOfRangeException`.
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

                case DailyQuestType.DailyQuest:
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

        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);

            // A quest loaded with a timer rejoins time updates, matching what `OnClaim` does.
            if (Timer != null)
            {
                SubscribeTimeUpdate.Send(this);
            }

            // A claimed quest saved without a timer is treated as if its timer had run out.
            if (data.timer == null && Claimed)
            {
                Debug.LogWarning("DailyQestLogic - OnPostLoad: no timer in claimed quest. Trying to recreate");
                OnTimeRunOut();
            }

            // For `DailyQuest` data saved with resource 0, default rewards are filled in. Unity's
            // integer `Range` excludes the maximum, so coins become 1 or 2 and experience is
            // always 1.
            if (DailyQuestType == DailyQuestType.DailyQuest
           && data.rewardResource == 0) // refresh old data
            {
                data.rewardCoins    = UnityEngine.Random.Range(1, 3);
                data.rewardExp      = UnityEngine.Random.Range(1, 1);
                data.rewardResource = ResourceType.Expand_01;
            }
        }

        public override void CompleteStep()
        {
            // With the debug booster on, one step counts as 100, except for the `DailyQuest` kind.
            if (DebugHacks.questsBooster && DailyQuestType != DailyQuestType.DailyQuest)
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
            // Same booster rule as above: the requested step count is ignored and 100 steps are
            // completed instead.
            if (DebugHacks.questsBooster && DailyQuestType != DailyQuestType.DailyQuest)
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
            // For example, level 3 gives 0 s, level 5 gives 600 s, level 1 gives −600 s and is
            // clamped to 0, and level 20 gives 5100 s and is clamped to 3600.
            var refreshSeconds = timeToRefreshQuestMin + timeToRefreshQuestStep * (PlayerProfile.level - 3); // base time + step for every level higher, than 3 
            refreshSeconds    = Mathf.Clamp(refreshSeconds, timeToRefreshQuestMin, timeToRefreshQuestMax);
            data.timer        = new TimerFloat(refreshSeconds);
            if (DailyQuestType == DailyQuestType.DailyQuest)
            {
                // The `DailyQuest` kind gets a timer that is already complete, so it has no
                // refresh wait.
                data.timer.Complete();
            }

            CompleteDailyActivity.Send();
            // From here the quest receives time updates until `OnTimeRunOut` unsubscribes it.
            SubscribeTimeUpdate.Send(this);
        }

        protected override void OnTimeRunOut()
        {
            base.OnTimeRunOut();
            // This stops the time updates started in `OnClaim` or `OnPostLoad`.
            UnSubscribeTimeUpdate.Send(this);
        }

        private QuestRewards ApplyBonusesToObjectiveReward(QuestRewards accumulatedResult)
        {
            foreach (var modifier in rewardModifiers)
            {
                // Each modifier receives the previous modifier's output, so the array order
                // decides how bonuses stack.
                accumulatedResult = modifier.ApplyChangeIfNecessaryTo(this, accumulatedResult);
            }

            return accumulatedResult;
        }

        #region Hints

        public abstract Types.QuestHintResult PerformHint();

        #endregion
    }
}
