using System;
using System.Collections.Generic;
using System.Linq;
using BridgeBinder;
using Core;
using Core.Analytics;
using Core.EventSystem;
using Data;
using Data.BalanceData.StorageBalance;
using Data.DataTableCaches;
using Data.MapObjects;
using Data.Person;
using Data.PlayerProfile;
using Data.Quests.SportQuest;
using Data.Room;
using Data.Sport;
using Logic.Facades.Inventory;
using Logic.Facades.Map;
using Logic.FacadesBase;
using Logic.Helpers.Map;
using Logic.PlayerProfile.Events;
using Logic.Quests.Base;
using Logic.Quests.SportQuest;
using Logic.Quests.SportQuest.SportLaneQuest.Facade;
using Logic.Rooms.Events;
using Logic.Serialization;
using Logic.Utils;
using Presentation.Anomalies;
using Presentation.Facades;
using UnityEngine;

namespace Logic.Facades
{
  [AddComponentMenu("Kingdom/Logic/Facades/Sport Time Quest")]
  [BindBridgeInterface(typeof (SportTimeQuestPresenter))]
  public class SportTimeQuestLogic : BaseLogicFacade, IPersistent
  {
    private SingleSportTimeQuest questBuffer;
    private TimeQuestPersistentData persistent = new TimeQuestPersistentData();

    public event Action onQuestCompleted;

    public event Action onQuestClaimed;

    public event Action<string, RoomData, IRoomSetupDataInfo> onRoomSizeUpdated;

    public event Action<int> onLevelUp;

    public LogicSportsmen sportsmanManager => gameCore.personManager.sportsmen;

    public SingleSportTimeQuest quest
    {
      get
      {
        // An expired next-quest timer makes the getter replace the quest on read, so any access
        // (UI, Claim, OnPostLoad) can roll a new quest and schedule a save.
        if (questBuffer != null && questBuffer.newQuestTimer != null && questBuffer.newQuestTimer.secondsToFinish <= 0f)
          return questBuffer = GenerateSportQuest();
        return questBuffer ?? (questBuffer = GenerateSportQuest());
      }
      private set { this.questBuffer = value; }
    }

    public CanUseFeatureResult canUseMyFeature
    {
      get
      {
        // The sport club must be expanded at least once before the level requirement is checked.
        if (gameCore.roomManager.GetRoomExpandStage(gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub)) <= 0)
          return new CanUseFeatureResult(CanUseFeatureResult.ResultType.DependencyLocked);
        return playerProfile.level >= DataTables.instance.balanceData.Quests.TimeQuests.startLevel ? new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse) : new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel, DataTables.instance.balanceData.Quests.TimeQuests.startLevel);
      }
    }

    private void Start()
    {
      // Static events hold this handler until it is removed in OnDestroy.
      StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>.Event += OnRoomSizeUpdated;
      StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUp;
    }

    private void OnDestroy()
    {
      StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>.Event -= OnRoomSizeUpdated;
      StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUp;
    }

    public int GetNeededSportsmensCount(SingleSportTimeQuest quest)
    {
      // Sums the shortfall per objective, counting only sportsmen that are Idle, Entering or
      // ExerciseComplete. Max clamps each term so a surplus of one type never offsets another:
      // goals 3 and 2 with 1 and 5 on hand give 2 + 0 = 2.
      return quest.objectives.Sum(o => Mathf.Max(0, o.iterationsGoal - sportsmanManager.GetSportsmanCount((SportsmanType?) o.sportsmanType, null, PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete)));
    }

    public int GetIterationsDone(SportObjectiveLogic<SportObjectiveData> questObjective)
    {
      return sportsmanManager.GetSportsmanCount(questObjective.sportsmanType, null, PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete);
    }

    private void OnLevelUp(int level)
    {
      // Copied to a local so an unsubscribe between the null check and the call cannot leave a
      // null delegate.
      var onLevelUp = this.onLevelUp;
      if (onLevelUp == null)
        return;
      onLevelUp(level);
    }

    private SingleSportTimeQuest GenerateSportQuest()
    {
      persistent.questsData = GenerateRandomQuestData();
      persistent.objectivesData = GenerateRandomQuestObjectivesData();
      // Saved on this frame so a freshly rolled quest survives a restart instead of being
      // re-rolled.
      gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
      return InitQuestFromPersistent();
    }

    private SingleSportTimeQuest InitQuestFromPersistent()
    {
      // Null when either part was never saved. The quest getter then generates a new quest on its
      // next read.
      if (persistent.objectivesData == null || persistent.questsData == null)
        return null;
      var singleSportTimeQuest = new SingleSportTimeQuest(persistent.questsData);
      foreach (var questData in persistent.objectivesData)
        singleSportTimeQuest.AddObjective(new SportObjectiveLogic<SportObjectiveData>(questData, GetIterationsDone));
      singleSportTimeQuest.objectives.Sort();
      singleSportTimeQuest.OnQuestClaimed_Callback += a =>
      {
        var onQuestClaimed = this.onQuestClaimed;
        if (onQuestClaimed == null)
          return;
        onQuestClaimed();
      };
      singleSportTimeQuest.OnQuestCompleted_Callback += a =>
      {
        var onQuestCompleted = this.onQuestCompleted;
        if (onQuestCompleted == null)
          return;
        onQuestCompleted();
      };
      return singleSportTimeQuest;
    }

    private SportObjectiveData[] GenerateRandomQuestObjectivesData()
    {
      var list = DataTables.instance.sportExercises.Where(e => e.leverRequired <= playerProfile.level).Select(e => e.trainTo).Distinct().ToList();
      // Sportsman_0 is always present, so the pool is never empty at the start.
      list.Add(SportsmanType.Sportsman_0);
      var sportObjectiveDataList = new List<SportObjectiveData>();
      // Random.Range with ints excludes the max: 4 to 6 objectives, each with a goal of 1 to 5.
      var num1 = UnityEngine.Random.Range(4, 7);
      for (var index = 0; index < num1 && list.Any(); ++index)
      {
        var sportObjectiveData = new SportObjectiveData
        {
          sportsmanType = list[UnityEngine.Random.Range(0, list.Count)],
          iterationsGoal = UnityEngine.Random.Range(1, 6)
        };
        // Each sportsman type is used by at most one objective. The loop stops early once the pool
        // runs out.
        list.Remove(sportObjectiveData.sportsmanType);
        sportObjectiveDataList.Add(sportObjectiveData);
      }
      return sportObjectiveDataList.ToArray();
    }

    private SportTimeQuestData GenerateRandomQuestData()
    {
      var sportQuestRewardList = new List<SportQuestReward>();
      List<SportQuestRewardType> list1 = new List<SportQuestRewardType>
      {
        SportQuestRewardType.Experience,
        SportQuestRewardType.FitPoints,
        SportQuestRewardType.Resource
      };
      var list2 = DataTables.instance.balanceData.Storage.Resources.Where(x =>
      {
        if (!x.Value.disabled)
          return x.Value.availableAsSportTimeQuestReward;
        return false;
      }).Select(x => x.Key).ToList();
      // The upper bound is re-rolled on every pass, so the reward count is not a single draw from
      // 3..5.
      for (var index = 0; index < UnityEngine.Random.Range(3, 6); ++index)
      {
        var questRewardType = list1[UnityEngine.Random.Range(0, list1.Count)];
        // Experience and FitPoints can be drawn at most once per quest.
        if (questRewardType != SportQuestRewardType.Resource)
          list1.Remove(questRewardType);
        // Each reward amount is 1 to 3.
        var num2 = UnityEngine.Random.Range(1, 4);
        var resourceType = ResourceType.None;
        if (questRewardType == SportQuestRewardType.Resource)
        {
          // Each resource type is drawn once per quest. The Resource type itself stays in the
          // pool, so several different resources can appear.
          resourceType = list2[UnityEngine.Random.Range(0, list2.Count)];
          list2.Remove(resourceType);
        }
        sportQuestRewardList.Add(new SportQuestReward
        {
          rewardType = questRewardType,
          count = num2,
          itemId = resourceType
        });
      }
      return new SportTimeQuestData
      {
        questTypeId = string.Empty,
        rewards = sportQuestRewardList.ToArray()
      };
    }

    public void BuyCompleteAndClaim()
    {
      if (quest == null)
        throw new NullReferenceException();
      var neededSportsmensCount = GetNeededSportsmensCount(quest);
      // Flat 10 bucks per missing sportsman, so 2 missing costs 20. With none missing the price is
      // 0.
      var num1 = neededSportsmensCount * 10;
      if (num1 > playerProfile.fitBucks)
        throw new NeedMoreBucksException();
      // Generated quests hold each resource type at most once, so ToDictionary meets no duplicate
      // keys.
      var dictionary = quest.rewards.Where(r => r.rewardType == SportQuestRewardType.Resource).ToDictionary(r => r.itemId, r => r.count);
      // Storage is checked before any sportsman is removed or any currency spent, so a full
      // storage leaves the player's state unchanged.
      if (dictionary != null && dictionary.Count > 0 && !gameCore.playerProfile.storage.CanAcceptResourcesCompletely(dictionary))
      {
        StaticEvent<ResolveEvents.StorageIsFull.Delegate, bool>.Send(false);
        throw new NeedMoreStorageException();
      }
      foreach (var questObjective in quest.objectives)
        sportsmanManager.RemoveSportsmen(questObjective.sportsmanType, questObjective.iterationsGoal, new Analytics.MoneyInfo("TimeQuest", questObjective.sportsmanType.ToString()));
      if (!playerProfile.SpendMoney(new Cost(Cost.CostType.BucksOnly, num1), new Analytics.MoneyInfo("TimeQuest", quest.questTypeId)))
        throw new NoBucksException();
      foreach (var sportQuestReward in quest.rewards)
      {
        var reward = sportQuestReward;
        switch (reward.rewardType)
        {
          case SportQuestRewardType.Coin:
            playerProfile.AddCoins(reward.count, new Analytics.MoneyInfo("TimeQuest", quest.questTypeId));
            continue;
          case SportQuestRewardType.FitPoints:
            playerProfile.AddFitPoints(reward.count);
            continue;
          case SportQuestRewardType.Resource:
            playerProfile.storage.AddResource(reward.itemId, reward.count, true, new Analytics.MoneyInfo("TimeQuest", reward.itemId.ToString()));
            continue;
          case SportQuestRewardType.Experience:
            playerProfile.AddExperience(reward.count, false);
            continue;
          default:
            continue;
        }
      }
      // ForceComplete runs before Claim so the claim applies even if progress had not marked the
      // quest complete.
      quest.ForceComplete();
      quest.Claim();
    }

    public void Claim()
    {
      if (quest == null)
        throw new NullReferenceException();
      // Needs both the quest completed and every objective covered by available sportsmen.
      if (!quest.completed)
        throw new QuestNotCompletedException();
      if (GetNeededSportsmensCount(quest) > 0)
        throw new NeedMoreSportsmensException();
      // Same storage check as the purchase path, done before sportsmen are removed.
      var dictionary = quest.rewards.Where(r => r.rewardType == SportQuestRewardType.Resource).ToDictionary(r => r.itemId, r => r.count);
      if (dictionary != null && dictionary.Count > 0 && !gameCore.playerProfile.storage.CanAcceptResourcesCompletely(dictionary))
      {
        StaticEvent<ResolveEvents.StorageIsFull.Delegate, bool>.Send(false);
        throw new NeedMoreStorageException();
      }
      foreach (var questObjective in quest.objectives)
        sportsmanManager.RemoveSportsmen(questObjective.sportsmanType, questObjective.iterationsGoal, new Analytics.MoneyInfo("TimeQuest", questObjective.sportsmanType.ToString()));
      foreach (var q in quest.rewards)
      {
        var sportQuestReward = q;
        switch (sportQuestReward.rewardType)
        {
          case SportQuestRewardType.Coin:
            playerProfile.AddCoins(sportQuestReward.count, new Analytics.MoneyInfo("TimeQuest", quest.questTypeId));
            continue;
          case SportQuestRewardType.FitPoints:
            playerProfile.AddFitPoints(sportQuestReward.count);
            continue;
          case SportQuestRewardType.Resource:
            playerProfile.storage.AddResource(sportQuestReward.itemId, sportQuestReward.count, true, new Analytics.MoneyInfo("TimeQuest", sportQuestReward.itemId.ToString()));
            continue;
          case SportQuestRewardType.Experience:
            playerProfile.AddExperience(sportQuestReward.count, false);
            continue;
          default:
            continue;
        }
      }
      quest.ForceComplete();
      quest.Claim();
    }

    public void SkipTimer()
    {
      var newQuestTimer = quest.newQuestTimer;
      // Returns without charging when a timer exists and has already run past zero. Otherwise a
      // flat 10 bucks completes it.
      if (newQuestTimer != null && !(newQuestTimer.secondsToFinish >= 0.0))
        return;
      if (!playerProfile.SpendMoney(new Cost(Cost.CostType.BucksOnly, 10), new Analytics.MoneyInfo("Skip", "TimeQuest")))
        throw new NoBucksException();
      quest.newQuestTimer.Complete();
    }

    public string propertyName => propertyType.Name;

    public Type propertyType => typeof (TimeQuestPersistentData);

    void IPersistent.InitDefaultData()
    {
    }

    public bool Deserialize(object obj)
    {
      if (!(obj is TimeQuestPersistentData))
        return false;
      persistent = (TimeQuestPersistentData) obj;
      // Set through the setter so loading never triggers generation.
      quest = InitQuestFromPersistent();
      return true;
    }

    /// <summary>
    /// Returns the live object, so later generation changes what the next save writes.
    /// </summary>
    public object Serialize() => persistent;

    public void OnPreLoad()
    {
    }

    public void OnLoaded(bool success)
    {
    }

    public void OnPostLoad(TimeSpan timePassedSinceSave)
    {
      if (quest == null || quest.newQuestTimer == null)
        return;
      // Advances the timer by the time spent offline. This runs after Deserialize has rebuilt the
      // quest.
      quest.newQuestTimer.FastForward((float) timePassedSinceSave.TotalSeconds);
    }

    public void OnLoadSkipped()
    {
    }

    private void OnRoomSizeUpdated(string roomName, RoomData roomData, IRoomSetupDataInfo roomSetupDataInfo)
    {
      var roomSizeUpdated = this.onRoomSizeUpdated;
      if (roomSizeUpdated == null)
        return;
      roomSizeUpdated(roomName, roomData, roomSetupDataInfo);
    }

    private class TimeQuestPersistentData
    {
      public SportTimeQuestData questsData;
      public SportObjectiveData[] objectivesData;
    }
  }

  public class NoBucksException : Exception
  {
  }
}
