/*
 * Runs one randomly generated sport time quest for the player. Quest data and objectives are drawn
 * from the balance tables and the player's level, then kept in a save model. The live quest is
 * rebuilt from that model on load, or generated again when its new-quest timer has run out. Each
 * objective counts sportsmen of one type who are idle, entering or finished with an exercise.
 * Claiming removes those sportsmen and grants the rewards, either once enough are on hand or by
 * paying fit bucks for the shortfall. Static room-size and level-up events, plus the quest's own
 * completion and claim, are passed on as this component's instance events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridgeBinder;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Facades
{
  /// <summary>
  /// Besides driving the presenter, the component saves and loads its quest through the persistence
  /// interface, using the save model held in the persistent field.
  /// </summary>
  [AddComponentMenu("Kingdom/Logic/Facades/Sport Time Quest")]
  [BindBridgeInterface(typeof (SportTimeQuestPresenter))]
  public class SportTimeQuestLogic : LogicComponent<SportTimeQuestPresenter, SportTimeQuestLogic>, IPersistent<TimeQuestSaveModel>
  {
    /// <summary>
    /// Cached live quest; the quest property fills or replaces it lazily, so read through that
    /// property rather than this field.
    /// </summary>
    private SingleSportTimeQuest questBuffer;
    /// <summary>
    /// The saved form of the quest (reward data plus objective data); a fresh empty model until
    /// Deserialize or GenerateSportQuest replaces its contents.
    /// </summary>
    private TimeQuestSaveModel persistent = new TimeQuestSaveModel();

    [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
    [Inject] public IWallet Wallet { get; set; }
    [Inject] public IRewarder Rewarder { get; set; }
    [Inject] public IStorage Storage { get; set; }
    [Inject] public LogicSportsmen LogicSportsmen { get; set; }
    [Inject] public IRoomManager RoomManager { get; set; }

    public event Action onQuestCompleted;

    public event Action onQuestClaimed;

    public event Action<Room> onRoomSizeUpdated;

    public event Action<int> onLevelUp;

    public LogicSportsmen sportsmanManager => LogicSportsmen;

    public SingleSportTimeQuest quest
    {
      get
      {
        // A quest whose timer has reached zero is discarded and a new one generated and saved, so
        // merely reading this property can change and save the quest.
        if (questBuffer != null && questBuffer.newQuestTimer != null && questBuffer.newQuestTimer.secondsToFinish <= 0f)
          return questBuffer = GenerateSportQuest();
        // With no cached quest (nothing loaded, or the loaded data incomplete) a new one is
        // generated here.
        return questBuffer ?? (questBuffer = GenerateSportQuest());
      }
      private set { this.questBuffer = value; }
    }

    public CanUseFeatureResult canUseMyFeature
    {
      get
      {
        // The sport club room must be expanded at least once before the player level is even
        // checked.
        if (RoomManager.Get<SportClubRoom>().ExpandLevel <= 0)
          return new CanUseFeatureResult(CanUseFeatureResult.ResultType.DependencyLocked);
        return PlayerProfile.level >= DataTables.instance.balanceData.Quests.TimeQuests.startLevel ? new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse) : new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel, DataTables.instance.balanceData.Quests.TimeQuests.startLevel);
      }
    }

    protected override void Start()
    {
      base.Start();
      // Static events hold this handler until it is removed in CleanUp.
      StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Event += OnRoomSizeUpdated;
      StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUp;
    }

    protected override void CleanUp()
    {
      base.CleanUp();
      StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Event -= OnRoomSizeUpdated;
      StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUp;
    }

    public int GetNeededSportsmensCount(SingleSportTimeQuest quest)
    {
      // Shortfall summed over objectives, each clamped at zero so a surplus of one type never
      // offsets another. Example: goals 3 and 2 with 1 and 5 sportsmen on hand give 2 + 0 = 2.
      return quest.Objectives.Sum(o => Mathf.Max(0, o.IterationsGoal - sportsmanManager.GetSportsmanCount((SportsmanType?) o.sportsmanType, null, PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete)));
    }

    /// <summary>
    /// Handed to every objective as its progress source, so progress is the live count of matching
    /// sportsmen, not a stored tally.
    /// </summary>
    public int GetIterationsDone(SportObjectiveLogic<SportObjectiveData> questObjective)
    {
      return sportsmanManager.GetSportsmanCount(questObjective.sportsmanType, null, PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete);
    }

    private void OnLevelUp(int level)
    {
      // Copied to a local before the null check so an unsubscribe between check and call cannot
      // leave a null delegate.
      var onLevelUp = this.onLevelUp;
      if (onLevelUp == null)
        return;
      onLevelUp(level);
    }

    private SingleSportTimeQuest GenerateSportQuest()
    {
      // Both parts of the save model are replaced before saving, so a save never mixes old rewards
      // with new objectives.
      persistent.questsData = GenerateRandomQuestData();
      persistent.objectivesData = GenerateRandomQuestObjectivesData();
      ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
      return InitQuestFromPersistent();
    }

    private SingleSportTimeQuest InitQuestFromPersistent()
    {
      // Returns null when either part is missing, which makes the quest property generate a new
      // quest on its next read.
      if (persistent.objectivesData == null || persistent.questsData == null)
        return null;
      var singleSportTimeQuest = new SingleSportTimeQuest(persistent.questsData);
      // The quest's completion and claim signals come from the context, one of each shared by
      // the time quests; a listener is added once (the same handler of this logic is not added
      // twice).
      Binder.injector.Inject(singleSportTimeQuest, false);
      foreach (var questData in persistent.objectivesData)
        singleSportTimeQuest.AddObjective(new SportObjectiveLogic<SportObjectiveData>(questData, GetIterationsDone));
      // Ordered by the objectives' own comparison, so the order is independent of the random draw
      // order.
      singleSportTimeQuest.Objectives.Sort();
      singleSportTimeQuest.QuestClaimed.AddListener(a =>
      {
        var onQuestClaimed = this.onQuestClaimed;
        if (onQuestClaimed == null)
          return;
        onQuestClaimed();
      });
      singleSportTimeQuest.QuestCompleted.AddListener(a =>
      {
        var onQuestCompleted = this.onQuestCompleted;
        if (onQuestCompleted == null)
          return;
        onQuestCompleted();
      });
      return singleSportTimeQuest;
    }

    private SportObjectiveData[] GenerateRandomQuestObjectivesData()
    {
      // Candidate sportsman types are those trained by exercises the current level unlocks, plus
      // the base type, which is always offered.
      var sportsmanTypes = DataTables.instance.sportExercises.Where(e => e.leverRequired <= PlayerProfile.level).Select(e => e.trainTo).Distinct().ToList();
      sportsmanTypes.Add(SportsmanType.Sportsman_0);
      var sportObjectiveDataList = new List<SportObjectiveData>();
      // Random.Range with ints excludes the upper bound, so 4 to 6 objectives are attempted, fewer
      // if the candidate list runs out first.
      var objectiveCount = UnityEngine.Random.Range(4, 7);
      for (var index = 0; index < objectiveCount && sportsmanTypes.Any(); ++index)
      {
        var sportObjectiveData = new SportObjectiveData
        {
          sportsmanType = sportsmanTypes[UnityEngine.Random.Range(0, sportsmanTypes.Count)],
          iterationsGoal = UnityEngine.Random.Range(1, 6)
        };
        // Removing the picked type keeps it from being chosen again for another objective in this
        // quest; each goal is 1 to 5.
        sportsmanTypes.Remove(sportObjectiveData.sportsmanType);
        sportObjectiveDataList.Add(sportObjectiveData);
      }
      return sportObjectiveDataList.ToArray();
    }

    private SportTimeQuestData GenerateRandomQuestData()
    {
      var sportQuestRewardList = new List<SportQuestReward>();
      List<SportQuestRewardType> rewardTypes = new List<SportQuestRewardType>
      {
        SportQuestRewardType.Experience,
        SportQuestRewardType.FitPoints,
        SportQuestRewardType.Resource
      };
      // Only resources that are enabled and flagged as time quest rewards can be drawn.
      var resourceTypes = DataTables.instance.balanceData.Storage.Resources.Where(x =>
      {
        if (!x.Value.disabled)
          return x.Value.availableAsSportTimeQuestReward;
        return false;
      }).Select(x => x.Key).ToList();
      // The upper bound is drawn again, between 3 and 5, before every pass, so the reward count
      // comes from a fresh draw each time rather than one fixed number.
      for (var index = 0; index < UnityEngine.Random.Range(3, 6); ++index)
      {
        var questRewardType = rewardTypes[UnityEngine.Random.Range(0, rewardTypes.Count)];
        // Experience and fit points leave the pool once drawn; resource stays, so it can repeat,
        // each time naming a different resource.
        if (questRewardType != SportQuestRewardType.Resource)
          rewardTypes.Remove(questRewardType);
        // Every reward amount is 1 to 3; non-resource rewards keep Storable.Unknown as their item.
        var rewardCount = UnityEngine.Random.Range(1, 4);
        var resourceType = Storable.Unknown;
        if (questRewardType == SportQuestRewardType.Resource)
        {
          resourceType = resourceTypes[UnityEngine.Random.Range(0, resourceTypes.Count)];
          resourceTypes.Remove(resourceType);
        }
        sportQuestRewardList.Add(new SportQuestReward
        {
          rewardType = questRewardType,
          count = rewardCount,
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
      // Each missing sportsman costs 10 fit bucks; with a shortfall of 2 the price is 20.
      var price = neededSportsmensCount * 10;
      if (price > Wallet.GetAmountOf(CurrencyType.FitBucks))
        throw new NeedMoreBucksException();
      // Resource rewards are keyed by item, so the storage check sees the whole batch at once; a
      // full storage raises the storage-full event and throws before anything is spent.
      var resourceRewards = quest.rewards.Where(r => r.rewardType == SportQuestRewardType.Resource).ToDictionary(r => r.itemId, r => r.count);
      if (resourceRewards != null && resourceRewards.Count > 0 && !Storage.CanAcceptResourcesCompletely(resourceRewards))
      {
        StaticEvent<StorageIsFull.Delegate, bool>.Send(false);
        throw new NeedMoreStorageException();
      }
      // Each objective removes its full goal count, not just the shortfall that is being paid for.
      foreach (var questObjective in quest.Objectives)
        sportsmanManager.RemoveSportsmen(questObjective.sportsmanType, questObjective.IterationsGoal, new SpendingInfo("TimeQuest", questObjective.sportsmanType.ToString()));
      if (!PlayerProfile.SpendMoney(new Cost(Cost.CostType.BucksOnly, price).ToItemPrice(), new SpendingInfo("TimeQuest", quest.questTypeId)))
        throw new NoBucksException();
      foreach (var reward in quest.rewards)
      {
        switch (reward.rewardType)
        {
          case SportQuestRewardType.Coin:
            Rewarder.GiveReward(new CurrencyReward(reward.count.Of<Coins>(), new SpendingInfo("TimeQuest", quest.questTypeId), false));
            continue;
          case SportQuestRewardType.FitPoints:
            PlayerProfile.AddFitPoints(reward.count);
            continue;
          case SportQuestRewardType.Resource:
            PlayerProfile.AddResource(reward.itemId, reward.count, new SpendingInfo("TimeQuest", reward.itemId.ToString()), true);
            continue;
          case SportQuestRewardType.Experience:
            PlayerProfile.AddExperience(reward.count);
            continue;
          default:
            continue;
        }
      }
      // Force-completing before claiming gives Claim a completed quest; the claim then reaches
      // onQuestClaimed through the listener added in InitQuestFromPersistent.
      quest.ForceComplete();
      quest.Claim();
    }

    public void Claim()
    {
      if (quest == null)
        throw new NullReferenceException();
      // Needs both the quest completed and every objective covered by available sportsmen. An
      // objective's progress is its sportsmen on hand (IterationsDone); the quest's Completed
      // counts only the steps that ForceComplete stores.
      if (!quest.Objectives.All(o => o.IterationsDone >= o.IterationsGoal))
        throw new QuestNotCompletedException();
      // Repeats the shortfall test with the same sportsman states that GetNeededSportsmensCount
      // uses.
      if (GetNeededSportsmensCount(quest) > 0)
        throw new NeedMoreSportsmensException();
      var resourceRewards = quest.rewards.Where(r => r.rewardType == SportQuestRewardType.Resource).ToDictionary(r => r.itemId, r => r.count);
      if (resourceRewards != null && resourceRewards.Count > 0 && !Storage.CanAcceptResourcesCompletely(resourceRewards))
      {
        StaticEvent<StorageIsFull.Delegate, bool>.Send(false);
        throw new NeedMoreStorageException();
      }
      // Sportsmen are removed only after the storage check passes, so a full storage leaves them
      // in place.
      foreach (var questObjective in quest.Objectives)
        sportsmanManager.RemoveSportsmen(questObjective.sportsmanType, questObjective.IterationsGoal, new SpendingInfo("TimeQuest", questObjective.sportsmanType.ToString()));
      foreach (var sportQuestReward in quest.rewards)
      {
        switch (sportQuestReward.rewardType)
        {
          case SportQuestRewardType.Coin:
            Rewarder.GiveReward(new CurrencyReward(sportQuestReward.count.Of<Coins>(), new SpendingInfo("TimeQuest", quest.questTypeId), false));
            continue;
          case SportQuestRewardType.FitPoints:
            PlayerProfile.AddFitPoints(sportQuestReward.count);
            continue;
          case SportQuestRewardType.Resource:
            PlayerProfile.AddResource(sportQuestReward.itemId, sportQuestReward.count, new SpendingInfo("TimeQuest", sportQuestReward.itemId.ToString()), true);
            continue;
          case SportQuestRewardType.Experience:
            PlayerProfile.AddExperience(sportQuestReward.count);
            continue;
          default:
            continue;
        }
      }
      // Same finishing steps as BuyCompleteAndClaim, which differs only in paying for the
      // shortfall instead of requiring it.
      quest.ForceComplete();
      quest.Claim();
    }

    public void SkipTimer()
    {
      var newQuestTimer = quest.newQuestTimer;
      // Returns without charging when there is no timer or it has already run past zero. Otherwise
      // a flat 10 bucks completes it.
      if (newQuestTimer == null || !(newQuestTimer.secondsToFinish >= 0.0))
        return;
      if (!PlayerProfile.SpendMoney(new Cost(Cost.CostType.BucksOnly, 10).ToItemPrice(), new SpendingInfo("Skip", "TimeQuest")))
        throw new NoBucksException();
      quest.newQuestTimer.Complete();
    }

    /// <summary>
    /// The save key is the save model's type name.
    /// </summary>
    public string propertyName => propertyType.Name;

    public Type propertyType => typeof (TimeQuestSaveModel);

    public Priority LoadPriority => Priority.Simple;

    void IPersistent.InitDefaultData()
    {
    }

    public bool Deserialize(TimeQuestSaveModel obj)
    {
      // Also false for a null model, which leaves the current state untouched.
      if (!(obj is TimeQuestSaveModel))
        return false;
      persistent = obj;
      // The quest may come out null here if the model lacks either part; the quest property then
      // generates a new one on demand.
      quest = InitQuestFromPersistent();
      return true;
    }

    /// <summary>
    /// Hands out the live model itself, so later generation changes the very object the save system
    /// holds.
    /// </summary>
    public TimeQuestSaveModel Serialize() => persistent;

    public void OnPreLoad()
    {
    }

    public void OnLoaded(bool success)
    {
    }

    public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
    {
      if (quest == null || quest.newQuestTimer == null)
        return;
      // Time spent offline counts against the timer; if this takes it to zero, the next read of
      // the quest property replaces the quest.
      quest.newQuestTimer.FastForward((float) timePassedSinceSave.TotalSeconds);
    }

    public void OnLoadSkipped()
    {
    }

    private void OnRoomSizeUpdated(Room room)
    {
      var roomSizeUpdated = this.onRoomSizeUpdated;
      if (roomSizeUpdated == null)
        return;
      roomSizeUpdated(room);
    }
  }

  /// <summary>
  /// Thrown when spending fit bucks fails after the earlier checks have passed.
  /// </summary>
  public class NoBucksException : Exception
  {
  }
}
