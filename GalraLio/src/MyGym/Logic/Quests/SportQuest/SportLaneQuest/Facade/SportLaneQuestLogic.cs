/*
 * Runs the sport lane quests of the club as a logic component. It creates a LaneQuestManager
 * lazily and relays its quest updates, and the global room-size event, through its own events. A
 * claim is checked first: outside the tutorial it needs enough sportsmen, or a paid-for shortage,
 * and enough storage for resource rewards. ClaimReward then takes payment, removes sportsmen,
 * grants rewards and sends events. Start subscribes and CleanUp unsubscribes. Quest state is saved
 * and restored through IPersistent. A separate random sequence reward is generated on request and
 * cleared by a timed coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager;
using GalraLio.MyGym.Logic.Quests.Tutorial;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade
{
    public class SportLaneQuestLogic : LogicComponent<SportLaneQuestPresenter, SportLaneQuestLogic>, IPersistent
    {
        #region Properties

        private LaneQuestManager questManagerInstance;
        /// <summary>
        /// Created on first access with gameCore, so gameCore must be ready before any member here
        /// touches the manager.
        /// </summary>
        private LaneQuestManager questManager =>
            questManagerInstance ?? (questManagerInstance = new LaneQuestManager(gameCore));

        public event Action onQuestsUpdated;

        public event Action<string, RoomData, IRoomSetupDataInfo> onRoomSizeUpdated;

        /// <summary>
        /// The accessors pass handlers straight to sportsmanTraining, so this class stores no
        /// subscribers for this event.
        /// </summary>
        public event Action OnExerciseFinish
        {
            add => gameCore.sportsmanTraining.OnExerciseFinish += value;
            remove => gameCore.sportsmanTraining.OnExerciseFinish -= value;
        }

        public Priority LoadPriority => Priority.Simple;

        public bool isClubInEditMode => gameCore.equipmentManager.isInEditMode;

        public bool isTutorialQuest => questManager.isCurentQuestTutorial;

        public LogicSportsmen sportsmanManager => gameCore.personManager.sportsmen;

        public LaneQuestLogic currentLaneQuest => questManager.GetCurrentLaneQuest();

        /// <summary>
        /// True only once the sport club room has an expand stage above zero.
        /// </summary>
        public bool canUseMyFeature
            => gameCore.roomManager.GetRoomExpandStage(gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub)) > 0;

        public LogicSportAgency sportAgencyLogic => gameCore.sportAgency;
        public string propertyName => propertyType.Name;
        public Type propertyType => typeof(LaneQuestManager.LaneQuestPersistentData);
        public bool isLaneQuestTutorialRunning => gameCore.quests.tutorial.IsTutorialRunning<TutorSequenceLaneQuests>();
        public float progress => GetProgress();

        /// <summary>
        /// Reads the current lane quest's list again on every access, so it always reflects
        /// whichever lane quest is current.
        /// </summary>
        private List<SingleSportLaneQuest> quests => currentLaneQuest.GetQuestList();

        private Cost _sequenceReward;
        public Cost sequenceReward => _sequenceReward;

        #endregion

        #region MonoBehaviour

        protected override void Start()
        {
            base.Start();
            StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>.Event +=
                OnRoomSizeUpdated;
            // Bridges the manager's UnityEvent to this class's plain C# event, so subscribers here
            // are notified without knowing about the manager.
            questManager.onQuestsUpdated.AddListener(() => onQuestsUpdated?.Invoke());
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>.Event -=
                OnRoomSizeUpdated;
            // Unsubscribes every quest of the lane quest that is current at cleanup time.
            foreach (var quest in quests)
                quest.UnSubscribe();
        }

        #endregion

        private IEnumerator destroyRewardJob;

        public void DestroyRewardInSeconds(float seconds)
        {
            // At most one destroy job runs at a time, and nothing starts when there is no reward
            // to clear.
            if (destroyRewardJob != null || _sequenceReward == null) return;
            destroyRewardJob = DestroyRewardJob(seconds);
            Coroutiner.StartCoroutine(destroyRewardJob);
        }

        public void ResetSequenceReward()
        {
            _sequenceReward = null;
        }

        public void GenerateSequenceReward()
        {
            _sequenceReward = GetRandomSequenceReward();
        }

        public int GetSportsmenShortage(SingleSportLaneQuest quest)
        {
            // Total missing iterations across objectives, for example goals 5 and 2 with 3 and 2
            // done give 2 + 0 = 2.
            return quest.Objectives.Sum(o => o.IterationsGoal - o.IterationsDone);
        }

        public int GetIterationsDone(SportObjectiveLogic<SportObjectiveData> questObjective)
        {
            // Counts only sportsmen of the objective's type who are idle, entering or have
            // finished an exercise.
            return sportsmanManager.GetSportsmanCount(questObjective.sportsmanType, null, PersonState.Idle,
                PersonState.Entering, PersonState.ExerciseComplete);
        }

        public void Claim(int questIndex, SportsmanCostUnit[] ignoredShortage)
        {
            var quest = currentLaneQuest.GetQuest(questIndex);
            if (quest == null)
                throw new NullReferenceException();

            // During any running tutorial both the sportsman and storage checks are skipped, so
            // the claim always proceeds to ClaimReward.
            var inTutorial = gameCore.quests.tutorial.isRunning;
            if (inTutorial == false)
            {
                foreach (var objective in quest.Objectives)
                {
                    var shortage = objective.IterationsGoal - objective.IterationsDone;
                    // Throws if a positive shortage is not fully covered: no list, no entry for
                    // the type, or an entry count below the shortage. With shortage 3, an entry of
                    // 2 throws and an entry of 3 passes.
                    if (shortage > 0 &&
                        (ignoredShortage == null ||
                         !ignoredShortage.Any(x => x.sportsmanType == objective.sportsmanType) ||
                         shortage > ignoredShortage.First(x => x.sportsmanType == objective.sportsmanType)
                             .count))
                        throw new NeedMoreSportsmensException();
                }

                // Only resource rewards are checked against storage; ToDictionary throws if two
                // resource rewards share an itemId.
                var rew = quest.rewards
                    .Where(r => r.rewardType == SportQuestRewardType.Resource)
                    .ToDictionary(r => r.itemId, r => r.count);
                if (rew != null && rew.Count > 0 && gameCore.playerProfile.storage.CanAcceptResourcesCompletely(rew) == false)
                {
                    throw new NeedMoreStorageException();
                }
            }

            ClaimReward(quest, ignoredShortage);
        }

        public bool SkipCooldown()
        {
            var cost = GetSkipCooldownCost();
            // On a successful payment, the timer is pushed by the whole remaining span, which
            // finishes the current state at once.
            if (playerProfile.SpendMoney(cost, new MoneyInfo("Skip", "LaneQuest"), false))
            {
                questManager.PushTimer(questManager.GetCurrentLaneQuest().currentStateTimer.timeSpan);
                return true;
            }

            return false;
        }

        public Cost GetSkipCooldownCost()
        {
            // The price comes from the remaining seconds, truncated to an int, and is charged in
            // bucks only.
            var costValue = DynamicPrice.GetSkipCost(
                (int) questManager.GetCurrentLaneQuest().currentStateTimer.secondsToFinish);
            return new Cost(Cost.CostType.BucksOnly, costValue, 0);
        }

        public bool FinishCooldownStateIfCan()
        {
            return questManager.FinishCooldownStateIfCan();
        }

        public void SetAutoFinishCooldownCondition(Func<bool> condition)
        {
            questManager.canAutoFinishCooldown = condition;
        }

        public void StartTutorQuest()
        {
            questManager.StartTutorialQuest();
        }

        void IPersistent.InitDefaultData()
        {
        }

        bool IPersistent.Deserialize(object obj)
        {
            // No saved object counts as success and keeps the manager's default state; an object
            // of another type reports failure.
            if (obj == null)
                return true;
            if (!(obj is LaneQuestManager.LaneQuestPersistentData))
                return false;
            questManager.RestoreData((LaneQuestManager.LaneQuestPersistentData) obj);
            return true;
        }

        object IPersistent.Serialize()
        {
            return questManager.GetPersistentData();
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            // Advances the quest timers by the time that passed while the game was closed.
            questManager.PushTimer(timePassedSinceSave);
        }

        void IPersistent.OnLoadSkipped()
        {
        }

        private void ClaimReward(SingleSportLaneQuest quest, SportsmanCostUnit[] ignoredShortage = null)
        {
            // With a shortage list, the sportsmen's price is paid first; if SpendMoney fails,
            // nothing is removed or granted and the method returns silently.
            if (ignoredShortage == null || gameCore.playerProfile.SpendMoney(
                    LogicSportsmen.GetSportsmanCost(ignoredShortage),
                    new MoneyInfo("Sportsmen", "claim lane quest"), false))
            {
                foreach (var objective in quest.Objectives)
                {
                    // Without a list, all done iterations are removed. With an entry for the type,
                    // goal minus the bought count is removed, so goal 5 with 2 bought removes 3
                    // existing sportsmen.
                    var remove = ignoredShortage == null ? objective.IterationsDone :
                        ignoredShortage.Any(x => x.sportsmanType == objective.sportsmanType) ? objective.IterationsGoal -
                            ignoredShortage.First(x => x.sportsmanType == objective.sportsmanType).count : objective.IterationsDone;
                    if (remove > 0)
                        sportsmanManager.RemoveSportsmen(objective.sportsmanType, remove,
                            new MoneyInfo("LaneQuest", objective.sportsmanType.ToString()));
                }

                var moneyInfo = new MoneyInfo("LaneQuest", quest.questTypeId);
                // Totals the platinum granted by this claim for the analytics event.
                var spentPlatinum = 0;
                foreach (var reward in quest.rewards)
                {
                    Debug.Log(string.Format("Claiming Quest reward: {0}, {1}", reward.rewardType, reward.count));
                    switch (reward.rewardType)
                    {
                        case SportQuestRewardType.Coin:
                            playerProfile.AddCoins(reward.count, moneyInfo, false, false);
                            break;
                        case SportQuestRewardType.Resource:
                            playerProfile.AddResource(reward.itemId, reward.count, moneyInfo, true);
                            if (reward.itemId == ResourceType.Platinum)
                                spentPlatinum += reward.count;
                            break;
                        case SportQuestRewardType.Experience:
                            playerProfile.AddExperience(reward.count, false);
                            break;
                        case SportQuestRewardType.FitPoints:
                            playerProfile.AddFitPoints(reward.count);
                            break;
                        case SportQuestRewardType.Fitbucks:
                            playerProfile.AddFitBucks(reward.count, new MoneyInfo("LaneQuest", "Reward"), false, false);
                            break;
                        default:
                            Debug.LogError("Error RewardType " + reward.rewardType);
                            break;
                    }
                }

                // Host and index are captured before ForceComplete and Claim so the claimed event
                // can name the quest's position.
                var questLogicHost = currentLaneQuest;
                var questLogicIndex = currentLaneQuest.GetQuestList().IndexOf(quest);
                quest.ForceComplete();
                quest.Claim();
                StaticEvent<LaneQuestClaimedEvent.Delegate, LaneQuestLogic, int>.Send(questLogicHost, questLogicIndex);
                PersistentCore.instance.Analytics.GameEvent("SportLaneQuestComplete",
                    new GameEventParam("Level", gameCore.playerProfile.level),
                    new GameEventParam("Reward Platinum amount", spentPlatinum),
                    new GameEventParam("Reward XP amount", quest.Reward.experience),
                    new GameEventParam("Reward Coins amount", quest.Reward.coins),
                    new GameEventParam("Reward Resource", quest.RewardResource.ToString()));
                StaticEvent<CompleteLaneQuest.Delegate>.Send();
            }
        }

        private Cost GetRandomSequenceReward()
        {
            var count = quests.Count;
            if (count > 0)
            {
                var cost = new Cost();
                // Bucks or platinum with about even odds; the amount equals the quest count, so 4
                // quests give 4 bucks or 4 platinum.
                if (UnityEngine.Random.value >= 0.5)
                {
                    cost.type = Cost.CostType.BucksOnly;
                    cost.value = count;
                }
                else
                {
                    cost.type = Cost.CostType.ResourcesOnly;
                    cost.AddResource(ResourceType.Platinum, count);
                }

                return cost;
            }

            // With no quests there is no reward, and DestroyRewardInSeconds then does nothing.
            return null;
        }

        private float GetProgress()
        {
            // Fraction of claimed quests, for example 2 of 5 gives 0.4; an empty list gives 0.
            return quests.Count <= 0 ? 0f : (float) quests.Count(q => q.Claimed) / quests.Count;
        }

        private IEnumerator DestroyRewardJob(float seconds)
        {
            // Waits one frame before the effect is played.
            yield return null;

            Presenter.TakeRewardFX(seconds);

            yield return new WaitForSeconds(seconds);

            // Clearing the job handle allows the next DestroyRewardInSeconds call to start a new
            // job.
            destroyRewardJob = null;
            _sequenceReward = null;

            // The presenter is null-checked here because it may be gone after the wait.
            Presenter?.UpdateReward();
        }

        private void OnRoomSizeUpdated(string roomName, RoomData roomData, IRoomSetupDataInfo roomSetupDataInfo)
        {
            // Passes the global room-size event on to listeners of this component.
            onRoomSizeUpdated?.Invoke(roomName, roomData, roomSetupDataInfo);
        }
    }
}
