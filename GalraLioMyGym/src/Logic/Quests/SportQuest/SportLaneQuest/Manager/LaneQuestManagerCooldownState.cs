using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Items;
using Random = UnityEngine.Random;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager
{
    /// <summary>
    /// Pause between two rounds of lane quests (WaitForNewQuests). It keeps whether the round
    /// before failed, shows the objectives of the next round with their rewards hidden, and
    /// completes when its timer runs out; the timer can be skipped with the lane quest cooldown
    /// skip settings. The next round's quests are handed to ProgressAccumulation with this state's
    /// data.
    /// </summary>
    public class LaneQuestManagerCooldownState : LaneQuestManagerState, ISkippable, ITimedProcess
    {
        /// <summary>
        /// No balance or config field holds this duration, so it is kept here.
        /// </summary>
        public static readonly TimeSpan CooldownDuration = TimeSpan.FromHours(1);

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public ISkipStrategy SkipStrategy { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }

        private ISkipSettings customSkipSettings;

        public override string DebugStateName => "Cooldown";

        public override ISkippable Skippable => this;

        #region ISkippable, ITimedProcess

        private TimerFloat Timer => persistentData?.questStateTimer;

        public string SkipContextTag => "LaneQuest";

        public SkipMode SkipMode => Timer == null ? SkipMode.Disabled : SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);

        public ISkipSettings SkipSettings
        {
            get => customSkipSettings ?? SportLaneQuestLogic.CooldownSkipSettings;
            set => customSkipSettings = value;
        }

        public ItemPrice SkipCost => Timer != null ? SkipStrategy.GetSkipCost(SkipSettings, TimeLeft) : null;

        public DateTime EndTime => Timer != null ? DateTime.UtcNow + TimeSpan.FromSeconds(Timer.SecondsToFinish) : DateTime.MinValue;
        public float TotalTime => Timer?.SecondsTotal ?? 0f;
        public float TimeLeft => Timer?.SecondsToFinish ?? 0f;

        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            if (Timer == null)
                return SkipResult.Failed;

            var usedSettings = customSettings ?? SkipSettings;
            var originalTimeLeft = TimeLeft;
            var skipResult = await SkipStrategy.TrySkipAsync(usedSettings, originalTimeLeft, SkipContextTag);

            switch (skipResult)
            {
                case SkipResult.Failed:
                    Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
                    return SkipResult.Failed;
                case SkipResult.Skipped:
                    // Running the timer to its end completes the state at once.
                    FastForwardTimer(TimeLeft);
                    break;
                case SkipResult.TimeReduced:
                    FastForwardTimer(usedSettings.SkipRatio * originalTimeLeft);
                    break;
            }

            SaveRequested.Dispatch(SaveType.OnThisFrame);

            return skipResult;
        }

        #endregion

        public override void Start(LaneQuestSaveModel oldData)
        {
            if (oldData != null && oldData.questState == LaneQuestState.WaitForNewQuests)
            {
                // Restored from a save: the cooldown goes on with its own data.
                persistentData = oldData;
            }
            else
            {
                persistentData = new LaneQuestSaveModel
                {
                    questState = LaneQuestState.WaitForNewQuests,
                    questStateTimer = new TimerFloat((float)CooldownDuration.TotalSeconds),
                    isLastProgressAccumulationFailed = oldData != null && oldData.isLastProgressAccumulationFailed,
                    firstEnter = oldData?.firstEnter ?? true
                };
                GenerateNextQuests();
            }

            LoadQuestFromPersistent();

            StartCoroutine(WaitForTimer());

            base.Start(oldData);
        }

        public override void Release()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Completes the state once when the timer runs out while the game runs; time spent
        /// offline comes through FastForwardTimer.
        /// </summary>
        private IEnumerator WaitForTimer()
        {
            while (persistentData.questStateTimer != null && persistentData.questStateTimer.SecondsToFinish > 0)
                yield return null;

            onStateCompleted.Invoke();
        }

        /// <summary>
        /// One quest per event id, as many as the laneQuestsCount row for the player's level gives
        /// (at least 1, at most the number of event ids). Quest i asks for i + 1 sportsmen of one
        /// type the player can train at this level, so later events ask for more.
        /// </summary>
        private void GenerateNextQuests()
        {
            int questsCount = DataTables.instance.laneQuestsCounts
                .Where(c => c.startLevel <= PlayerProfile.level)
                .Select(c => c.questsCount)
                .DefaultIfEmpty(1)
                .Last();
            questsCount = Math.Max(1, Math.Min(questsCount, QuestTypeIds.Length));

            var sportsmanTypes = DataTables.instance.sportExercises
                .Where(e => e.leverRequired <= PlayerProfile.level)
                .Select(e => e.trainTo)
                .Distinct()
                .ToArray();
            if (sportsmanTypes.Length == 0)
                sportsmanTypes = new[] { SportsmanType.Sportsman_1 };

            persistentData.questDatas = new SportLaneQuestData[questsCount];
            persistentData.objectiveDatas = new SportObjectiveData[questsCount][];

            for (int i = 0; i < questsCount; i++)
            {
                var objectives = new List<SportObjectiveData>
                {
                    new SportObjectiveData
                    {
                        sportsmanType = sportsmanTypes[Random.Range(0, sportsmanTypes.Length)],
                        iterationsGoal = i + 1
                    }
                };

                var questData = GenerateQuestDataFromObjectives(objectives);
                questData.questTypeId = QuestTypeIds[i];

                // Experience and FitPoints rewards are multiplied by the total iterations goal.
                int iterationsGoal = objectives.Sum(o => o.iterationsGoal);
                for (int r = 0; r < questData.rewards.Length; r++)
                {
                    if (questData.rewards[r].rewardType == SportQuestRewardType.Experience
                        || questData.rewards[r].rewardType == SportQuestRewardType.FitPoints)
                    {
                        questData.rewards[r].count *= iterationsGoal;
                    }
                }

                persistentData.questDatas[i] = questData;
                persistentData.objectiveDatas[i] = objectives.ToArray();
            }
        }
    }
}
