using System;
using System.Collections;
using System.Linq;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Rewards;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager
{
    /// <summary>
    /// A round of lane quests (ProgressAccumulation): the quests prepared during the cooldown are
    /// open for the player's sportsmen until the timer runs out. Claiming every quest completes
    /// the round and earns the sequence reward; a timer that runs out first completes it as
    /// failed (isLastProgressAccumulationFailed), which the cooldown then shows.
    /// </summary>
    public class LaneQuestManagerCollectProgressState : LaneQuestManagerState
    {
        /// <summary>
        /// No balance or config field holds this duration, so it is kept here.
        /// </summary>
        public static readonly TimeSpan ProgressDuration = TimeSpan.FromHours(24);

        [Inject] public IRewarder Rewarder { get; set; }

        public override string DebugStateName => "CollectProgress";

        public override void Start(LaneQuestSaveModel oldData)
        {
            if (oldData != null && oldData.questState == LaneQuestState.ProgressAccumulation)
            {
                // Restored from a save: the round goes on with its own data.
                persistentData = oldData;
            }
            else
            {
                // The quests shown as next objectives during the cooldown become this round.
                persistentData = new LaneQuestSaveModel
                {
                    questState = LaneQuestState.ProgressAccumulation,
                    questStateTimer = new TimerFloat((float)ProgressDuration.TotalSeconds),
                    isLastProgressAccumulationFailed = false,
                    firstEnter = oldData?.firstEnter ?? true,
                    questDatas = oldData?.questDatas ?? new SportLaneQuestData[0],
                    objectiveDatas = oldData?.objectiveDatas ?? new SportObjectiveData[0][]
                };
            }

            LoadQuestFromPersistent();

            QuestClaimed.AddListener(OnQuestClaim);
            StartCoroutine(WaitForTimer());

            base.Start(oldData);
        }

        public override void Release()
        {
            QuestClaimed.RemoveListener(OnQuestClaim);
            StopAllCoroutines();
        }

        public override void FastForwardTimer(float totalSeconds)
        {
            if (persistentData?.questStateTimer == null)
                return;

            persistentData.questStateTimer.FastForward(totalSeconds);

            if (persistentData.questStateTimer.SecondsToFinish <= 0)
                Fail();
        }

        private void OnQuestClaim(BaseQuestLogic<SingleSportLaneQuest, SportLaneQuestData> quest)
        {
            var quests = LaneQuestLogic.GetQuestList();
            if (quests.Count > 0 && quests.All(q => q.Claimed))
            {
                persistentData.isLastProgressAccumulationFailed = false;

                SportLaneQuestLogic.GenerateSequenceReward();
                if (SportLaneQuestLogic.SequenceReward != null)
                    Rewarder.GiveReward(SportLaneQuestLogic.SequenceReward);

                onStateCompleted.Invoke();
            }
        }

        /// <summary>
        /// Fails the round once when the timer runs out while the game runs; time spent offline
        /// comes through FastForwardTimer.
        /// </summary>
        private IEnumerator WaitForTimer()
        {
            while (persistentData.questStateTimer != null && persistentData.questStateTimer.SecondsToFinish > 0)
                yield return null;

            Fail();
        }

        private void Fail()
        {
            persistentData.isLastProgressAccumulationFailed = true;
            onStateCompleted.Invoke();
        }
    }
}
