using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.Sequences;
using UnityEngine;

namespace GalraLio.MyGym.Logic.JuiceBar
{
    public class FruitTreeLogic : ISkippable, ITimedProcess
    {
        public event Action<FruitTreeLogic> OnFruitTreeUpdated;

        private readonly FruitTree data;
        private ISkipSettings customSkipSettings;


        [Inject] public LogicJuiceBar LogicJuiceBar { get; set; }
        [Inject] public IStorage Storage { get; set; }
        [Inject] public ISkipStrategy SkipStrategy { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public IRewarder Rewarder { get; set; }
        [Inject] public IAnalytics Analytics { get; set; }
        [Inject] public IDateTime DateTime { get; set; }


        public FruitTreeDefinition Definition { get; }

        public float RegenNextTimeLeft
        {
            get
            {
                // The timer counts down to a full tree, not to the next fruit, so the time for the
                // fruits after the next one is taken off. With maxFruits 5, numFruits 2, regenTime
                // 60s and 150s left on the timer, the next fruit is 150 - 2*60 = 30s away.
                if (data.maxFruitsRegenTimer != null && Definition.regenTime > TimeSpan.Zero && data.numFruits < Definition.maxFruits)
                    return Math.Max(0, data.maxFruitsRegenTimer.SecondsToFinish - Math.Max(0, Definition.maxFruits - data.numFruits - 1) * (float)Definition.regenTime.TotalSeconds);
                else
                    return 0;
            }
        }

        public bool IsAtCap => data.numFruits >= Definition.maxFruits;
        public bool Unlocked => data.unlocked;
        public int NumFruits => data.numFruits;

        public string SkipContextTag => "FruitTree";

        /// <summary>
        /// While the juice bar tutorial runs, skips may be free and SkipCost is null.
        /// </summary>
        public SkipMode SkipMode =>
            LogicTutorial.IsTutorialRunning<TutorSequenceJuiceBar>()
                ? SkipMode.CostOrFree
                : SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);

        public ISkipSettings SkipSettings {
            // A cost setting assigned to this tree overrides the shared juice bar setting.
            get { return customSkipSettings ?? LogicJuiceBar.FruitTreeSkipSettings; }
            set { customSkipSettings = value; }
        }

        public System.DateTime EndTime => DateTime.UtcNow + TimeSpan.FromSeconds(TimeLeft);

        public float TotalTime => (float)Definition.regenTime.TotalSeconds;

        public float TimeLeft => RegenNextTimeLeft;

        public ItemPrice SkipCost =>
            LogicTutorial.IsTutorialRunning<TutorSequenceJuiceBar>()
                ? null
                : SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);


        public FruitTreeLogic(FruitTree data, FruitTreeDefinition definition)
        {
            this.data = data;
            Definition = definition;
        }

        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            // The feature gate is checked before the skip strategy runs, so nothing is charged
            // when the feature is unavailable.
            if (!LogicJuiceBar.CanUseMyFeature.CanUse)
                return SkipResult.Failed;

            ISkipSettings currentSkipSettings = customSettings ?? SkipSettings;
            // TimeLeft is captured before the skip, so the fast-forward amount matches the time
            // the cost was based on.
            float currentSkipTimeLeft = TimeLeft;

            SkipResult tryResult = await SkipStrategy.TrySkipAsync(currentSkipSettings, currentSkipTimeLeft, SkipContextTag);
            switch (tryResult)
            {
                case SkipResult.Failed:
                    Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
                    return SkipResult.Failed;

                // A full skip grants one fruit and restarts the timer for the fruits still
                // missing. Partial progress toward the next fruit is not kept.
                case SkipResult.Skipped:
                    data.numFruits++;
                    // At the cap, or with regenTime zero or less, no timer is kept.
                    if (data.numFruits < Definition.maxFruits && Definition.regenTime > TimeSpan.Zero)
                    {
                        int numberOfFruitsToGrow = Definition.maxFruits - data.numFruits;
                        float newTimeLeft = numberOfFruitsToGrow * (float)Definition.regenTime.TotalSeconds;
                        data.maxFruitsRegenTimer = newTimeLeft > 0 ? new TimerFloat(newTimeLeft) : null;
                    }
                    else
                    {
                        data.maxFruitsRegenTimer = null;
                    }
                    break;

                case SkipResult.TimeReduced:
                    // The timer is advanced by a share of the time to the next fruit. A fruit is
                    // granted only if this also empties the whole timer.
                    data.maxFruitsRegenTimer.FastForward(currentSkipSettings.SkipRatio * currentSkipTimeLeft);
                    if (data.maxFruitsRegenTimer.SecondsToFinish <= 0)
                    {
                        data.numFruits++;
                        data.maxFruitsRegenTimer = null;
                    }
                    break;
            }

            // The save and the update event run for every result except Failed, including
            // TimeReduced.
            SaveRequested.Dispatch(SaveType.OnThisFrame);
            OnFruitTreeUpdated?.Invoke(this);
            return tryResult;
        }

        public bool TryToUnlock(bool spendBucksIfNecessary)
        {
            if (!data.unlocked)
            {
                if (Definition.unlockLevel <= PlayerProfile.level)
                {
                    var c = Definition.Cost;
                    // Free trees skip SpendMoney entirely. For paid trees, spendBucksIfNecessary
                    // is passed through to SpendMoney.
                    if (c.isFree || PlayerProfile.SpendMoney(c.ToItemPrice(),
                        new SpendingInfo("BuyFruitTree", Definition.name), out _,
                        spendBucksIfNecessary, false))
                    {
                        PerformTreeUnlock();
                        return true;
                    }
                }
                else
                {
                    Debug.LogWarningFormat(
                        "Logic error: Cannot unlock Fruit tree '{0}'" +
                        ", required level is: {1}" +
                        ", current: {2}!",
                        Definition.name, Definition.unlockLevel, PlayerProfile.level);
                }
            }
            else
            {
                Debug.LogWarningFormat(
                    "Logic error: Cannot unlock Fruit tree '{0}'" +
                    ", it's already unlocked!",
                    Definition.name);
            }

            return false;
        }

        /// <summary>
        /// Returns the number of fruits harvested, or -1 when the tree is locked, empty or storage
        /// cannot take more. In those cases nothing changes.
        /// </summary>
        public int CollectFruits()
        {
            if (!data.unlocked || data.numFruits <= 0)
            {
                return -1;
            }

            if (!Storage.CanCollect)
            {
                return -1;
            }

            int fruitsCollected = data.numFruits;
            Rewarder.GiveReward(new ResourcesReward(Definition.type, fruitsCollected,
                    new SpendingInfo("FruitTree", Definition.name),
                    true));

            // The count is cleared after the reward is built from it. The timer is extended only
            // once numFruits is 0, because UpdateTimerAfterCollection relies on that.
            data.numFruits = 0;
            StaticEvent<Achievements.HarvestFruits.Delegate, StorableType, int>.Send(Definition.type, fruitsCollected);
            UpdateTimerAfterCollection(fruitsCollected);

            OnFruitTreeUpdated?.Invoke(this);

            Analytics.GameEvent("Collect Fruit", new GameEventParam("Level", PlayerProfile.level), new GameEventParam("Fruit Name", Definition.type.ToString()), new GameEventParam("Amount", fruitsCollected));

            return fruitsCollected;
        }

        public void AutoUnlockOrUpdate()
        {
            // Only free trees unlock by themselves. For paid or locked trees, this just refreshes
            // listeners.
            if (!data.unlocked && Definition.unlockLevel <= PlayerProfile.level && Definition.Cost.isFree)
            {
                PerformTreeUnlock();
            }
            else
            {
                OnFruitTreeUpdated?.Invoke(this);
            }
        }

        private void PerformTreeUnlock()
        {
            // An unlocked tree starts full with no timer, so regrowth begins only after the first
            // harvest.
            data.unlocked = true;
            data.numFruits = Definition.maxFruits;

            Analytics.GameEvent("Buy Fruit Tree", new GameEventParam("Level", PlayerProfile.level), new GameEventParam("Tree id", Definition.name), new GameEventParam("Fruit Price", Definition.costAmount), new GameEventParam("Fruit Price Type", Definition.costType));

            OnFruitTreeUpdated?.Invoke(this);
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        private void UpdateTimerAfterCollection(int collected)
        {
            if (Definition.regenTime > TimeSpan.Zero && data.numFruits < Definition.maxFruits)
            {
                if (data.maxFruitsRegenTimer != null)
                {
                    // numFruits is 0 here, so the time for each collected fruit is added on top of
                    // the running timer. With 30s left and 3 fruits collected at 60s each, the
                    // timer becomes 210s.
                    data.maxFruitsRegenTimer = new TimerFloat(data.maxFruitsRegenTimer.SecondsToFinish +
                                                              collected * (float)Definition.regenTime.TotalSeconds);
                }
                else
                {
                    // With no running timer the tree was full, so a fresh timer covers every
                    // missing fruit.
                    data.maxFruitsRegenTimer = new TimerFloat(
                        (Definition.maxFruits - data.numFruits) * (float)Definition.regenTime.TotalSeconds);
                }
            }
            else
            {
                data.maxFruitsRegenTimer = null;
            }
        }

        /// <summary>
        /// Applies the offline time to the saved timer. No update event is raised here.
        /// </summary>
        public void UpdateTimerAfterLoad(TimeSpan timePassedSinceSave)
        {
            var timeElapsed = (float)timePassedSinceSave.TotalSeconds;
            if (data.maxFruitsRegenTimer != null)
            {
                data.maxFruitsRegenTimer.FastForward(timeElapsed);
                DoUpdateTimerAndFruits();
            }
        }

        public bool UpdateTimerAndFruits()
        {
            if (DoUpdateTimerAndFruits())
            {
                OnFruitTreeUpdated?.Invoke(this);
                return true;
            }

            return false;
        }

        private bool DoUpdateTimerAndFruits()
        {
            bool changed = false;
            if (data.unlocked && data.maxFruitsRegenTimer != null)
            {
                // A finished timer means every missing fruit has grown, so the tree is refilled to
                // the cap in one step.
                if (data.maxFruitsRegenTimer.SecondsToFinish <= 0)
                {
                    data.maxFruitsRegenTimer = null;
                    data.numFruits = Definition.maxFruits;
                    changed = true;
                }
                else if (Definition.regenTime > TimeSpan.Zero)
                {
                    // This is the number of regen periods that have passed, which can be
                    // fractional, capped at the number of missing fruits. Only whole fruits are
                    // added. The fraction carries over into the new timer, so partial progress is
                    // kept.
                    float fruitsRecovered = Math.Min((Definition.maxFruits - data.numFruits),
                        data.maxFruitsRegenTimer.SecondsPassed / (float)Definition.regenTime.TotalSeconds);
                    int wholeFruitsRecovered = Math.Min(Definition.maxFruits - data.numFruits,
                        Mathf.FloorToInt(fruitsRecovered));
                    if (wholeFruitsRecovered > 0)
                    {
                        data.numFruits += wholeFruitsRecovered;
                        // Reaching the cap exactly ends regrowth. The timer is cleared instead of
                        // being rebuilt with zero time.
                        if (data.numFruits == Definition.maxFruits)
                        {
                            data.maxFruitsRegenTimer = null;
                            return true;
                        }

                        // The full-tree time for the fruits still missing, minus the fractional
                        // progress already made. With 3 missing, regenTime 60s and 150s passed,
                        // 2.5 periods have passed, so 2 fruits are added, and the new timer is
                        // 1*60 - 0.5*60 = 30s.
                        float newTimeLeft = (Definition.maxFruits - data.numFruits) *
                                            (float)Definition.regenTime.TotalSeconds -
                                            (fruitsRecovered - wholeFruitsRecovered) *
                                            (float)Definition.regenTime.TotalSeconds;
                        data.maxFruitsRegenTimer = newTimeLeft > 0 ? new TimerFloat(newTimeLeft) : null;
                        return true;
                    }
                }
                else
                {
                    // With regenTime zero or less, regrowth is not measured by time, so the timer
                    // is dropped.
                    data.maxFruitsRegenTimer = null;
                    return true;
                }
            }

            return changed;
        }
    }
}
