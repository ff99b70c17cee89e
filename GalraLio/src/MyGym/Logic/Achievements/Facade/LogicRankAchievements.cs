/*
 * Tracks rank achievements: a set of tasks for the player's current rank, each advanced by static
 * game events and rewarded in fit bucks when claimed. PreStart hooks fourteen game events to
 * handlers that route amounts into tasks by achievement type and, for some, by id. A task that
 * finishes calls back into OnComlete, which logs analytics and reports the achievement to social
 * networks. Claiming every task of a rank moves to the next rank and loads that rank's tasks from
 * the rankAchievements table. The current rank and task progress are saved through IPersistent,
 * and the live tasks list is copied back into the data on each Serialize.
 */
#region Usings


using System;
using System.Collections.Generic;
using System.Linq;

using strange.extensions.signal.impl;

using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Core.SocialAPI.Networks;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.RankAchievement;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Facades;

using UnityEngine;

#endregion

namespace GalraLio.MyGym.Logic.Achievements.Facade
{
	public class LogicRankAchievements : LogicComponent<PresentationRankAchievements, LogicRankAchievements>, IPersistent
	{
		/// <summary>
		/// Saved state. It is null until InitDefaultData, Deserialize or OnLoaded sets it, and
		/// GetRankName, GoNextRank and OnPostLoad read it without a null check.
		/// </summary>
		RankAchievementsData data;
		/// <summary>
		/// Tasks of the current rank; a position in this list is the idx that OnClaim takes, not a
		/// position in the table.
		/// </summary>
		public List<LogicRankAchievementsTask> tasks = new List<LogicRankAchievementsTask>();
		/// <summary>
		/// Highest rank found in the table, set in Start; GoNextRank stops advancing once this rank
		/// is reached.
		/// </summary>
		int maxRank;


		#region Injections

		[Inject]
		public global::GalraLio.MyGym.Core.Strange.Signals.AchievementComplete AchievementComplete { get; set; }

		[Inject]
		public global::GalraLio.MyGym.Core.Strange.Signals.AchievementClaimed AchievementClaimed { get; set; }

		[Inject]
		public global::GalraLio.MyGym.Core.Strange.Signals.RankUpdated RankUpdated { get; set; }

		[Inject]
		public global::GalraLio.MyGym.Core.SocialAPI.ISocialManager SocialManager { get; set; }

		#endregion

		bool bannerOn
		{
			set { SetBannerOn(value); }
		}

		/// <summary>
		/// Counts claimed tasks, not merely completed ones, e.g. 2 claimed out of 5 gives "2/5".
		/// </summary>
		public string completedRatio
		{
			get { return GetCompletedRatio(); }
		}

		public int completedCount
		{
			get { return tasks.Count(t => t.completed); }
		}

		public int claimedCount
		{
			get { return tasks.Count(t => t.claimed); }
		}

		public string rankName
		{
			get { return GetRankName(); }
		}

		public int currentRank
		{
			// Null data reads as rank 0.
			get { return data?.currentRank ?? 0; }
		}

		#region Non Implemented

		public int UnlockLevel { get { return 0; } }

		#endregion

		public Priority LoadPriority
		{
			get { return Priority.Simple; }
		}

		#region Initialize

		protected override void PreStart()
		{
			// Each handler added here must also be removed in CleanUp, since these static events
			// would otherwise keep calling this component after its presenter is gone.
			StaticEvent<EquipDecorPurchase.Delegate, EstateType>.Event += PurchaseEquipDecor;
			StaticEvent<EarnCoins.Delegate, int>.Event += EarnCoins;
			StaticEvent<CompleteDailyActivity.Delegate>.Event += CompleteDailyActivity;
			StaticEvent<GetDailyBonus.Delegate>.Event += GetDailyBonus;
			StaticEvent<TrainVisitor.Delegate>.Event += TrainVisitor;
			StaticEvent<WatchAd.Delegate>.Event += WatchAd;
			StaticEvent<CompleteLaneQuest.Delegate>.Event += CompleteLaneQuest;
			StaticEvent<BuySportsman.Delegate>.Event += BuySportsman;
			StaticEvent<SellSportsman.Delegate>.Event += SellSportsman;
			StaticEvent<BuySportResource.Delegate>.Event += BuySportResource;
			StaticEvent<MakeJuice.Delegate, int>.Event += MakeJuice;
			StaticEvent<HarvestFruits.Delegate, int, int>.Event += HarvestFruit;
			StaticEvent<CompleteJuiceQuest.Delegate>.Event += CompleteJuiceQuest;
			StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += TrainSportsman;
		}

		protected override void CleanUp()
		{
			StaticEvent<EquipDecorPurchase.Delegate, EstateType>.Event -= PurchaseEquipDecor;
			StaticEvent<EarnCoins.Delegate, int>.Event -= EarnCoins;
			StaticEvent<CompleteDailyActivity.Delegate>.Event -= CompleteDailyActivity;
			StaticEvent<GetDailyBonus.Delegate>.Event -= GetDailyBonus;
			StaticEvent<TrainVisitor.Delegate>.Event -= TrainVisitor;
			StaticEvent<WatchAd.Delegate>.Event -= WatchAd;
			StaticEvent<CompleteLaneQuest.Delegate>.Event -= CompleteLaneQuest;
			StaticEvent<BuySportsman.Delegate>.Event -= BuySportsman;
			StaticEvent<SellSportsman.Delegate>.Event -= SellSportsman;
			StaticEvent<BuySportResource.Delegate>.Event -= BuySportResource;
			StaticEvent<MakeJuice.Delegate, int>.Event -= MakeJuice;
			StaticEvent<HarvestFruits.Delegate, int, int>.Event -= HarvestFruit;
			StaticEvent<CompleteJuiceQuest.Delegate>.Event -= CompleteJuiceQuest;
			StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= TrainSportsman;
		}

		protected override void Start()
		{
			// Sets a static field shared by every task instance.
			LogicRankAchievementsTask.gameInfo = gameCore.gameInfo;
			var allData = DataTables.instance.rankAchievements;
			// LINQ Max throws on an empty sequence, so the rankAchievements table must have at
			// least one row.
			maxRank = allData.Max(item => item.rank);
		}

		#endregion

		#region Methods

		void SetBannerOn(bool value)
		{
		}

		string GetRankName()
		{
			// rankReward is indexed by rank; a rank that is not below its entry count gives an
			// empty name.
			if (data.currentRank < DataTables.instance.rankReward.Count)
				return Loc.Get("AchievementsTrainerRankName") + " " + Loc.Get(DataTables.instance.rankReward[data.currentRank].name);
			else
				return string.Empty;

		}

		string GetCompletedRatio()
		{
			return claimedCount.ToString() + "/" + tasks.Count.ToString();
		}

		void UpdateTasks()
		{
			// Only an empty list is filled, so tasks restored by Deserialize are not duplicated
			// when OnLoaded runs.
			if (tasks.Count == 0)
				AddTaskForCurrentRank();
		}

		void AddTaskForCurrentRank()
		{
			// Every table row whose rank equals the current rank becomes a new task with fresh
			// progress, wired to OnComlete.
			foreach (var item in DataTables.instance.rankAchievements)
			{
				if (item.rank == data.currentRank)
				{
					var taskData = new RankAchievementsTaskData { task = item };
					tasks.Add(new LogicRankAchievementsTask(taskData, OnComlete));
				}
			}
		}

		/// <summary>
		/// Builds table indices for social sync: every row of a lower rank counts as done, plus the
		/// rows of completed current-rank tasks.
		/// </summary>
		List<int> GetAllIndicesOfCompletedTasks()
		{
			var indices = new List<int>();

			var tableOfTasks = DataTables.instance.rankAchievements;
			for (int idx = 0; idx < tableOfTasks.Length; idx++)
			{
				if (tableOfTasks[idx].rank < currentRank)
					indices.Add(idx);
			}

			var allCompletedTasks = tasks.Where(task => task.completed);
			foreach (var task in allCompletedTasks)
			{
				var idx = GetIdxOfTask(task);
				if (idx >= 0)
					indices.Add(idx);
			}

			return indices;
		}

		/// <summary>
		/// Maps a live task to its row index in the full rankAchievements table, or -1. Rows of the
		/// current rank are filtered by type; a single match is taken as is, and several are told
		/// apart by type, id and goal, so the task's row need not be the same object as the table
		/// row. E.g. with two HarvestFruits rows of ids 3 and 4 at this rank, a task with id 4
		/// picks the second.
		/// </summary>
		int GetIdxOfTask(LogicRankAchievementsTask task)
		{
			//находим поднабор доступных задач для текущего ранга
			var availableTasksForCurrentRank = DataTables.instance.rankAchievements.Where(item => item.rank == currentRank).ToArray();
			if (availableTasksForCurrentRank == null || availableTasksForCurrentRank.Length == 0)
			{
				Debug.LogError("GetIdxOfTask : no tasks for current rank – " + currentRank);
				return -1;
			}
			//выбираем из них задачи нужного типа
			var suitableTasksForTask = availableTasksForCurrentRank.Where(item => item.type == task.type).ToArray();
			if (suitableTasksForTask.Length == 0)
			{
				Debug.LogErrorFormat("GetIdxOfTask : IMPOSIBRU task not found in table rank - {0}, type - {1}",
					currentRank, task.type.ToString());
				return -1;
			}
			else if (suitableTasksForTask.Length == 1)
				return GetIdxOfTaskData(suitableTasksForTask[0]);
			else
			{
				for (int tt = 0; tt < suitableTasksForTask.Length; tt++)
				{
					var item = suitableTasksForTask[tt];
					var foundTask = task.data.task;
					if (item.type == foundTask.type && item.id == foundTask.id && item.goal == foundTask.goal)
					{
						return GetIdxOfTaskData(item);
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Reference equality works because the rows passed in are taken from this same table
		/// array.
		/// </summary>
		int GetIdxOfTaskData(RankAchievementTableData taskData)
		{
			var tableOfTasks = DataTables.instance.rankAchievements;
			for (int idx = 0; idx < tableOfTasks.Length; idx++)
			{
				var item = tableOfTasks[idx];
				var found = System.Object.ReferenceEquals(item, taskData);
				if (found)
				{
					return idx;
				}
			}
			return -1;
		}

		/// <summary>
		/// Called by a task when it completes; completion pays nothing, OnClaim does. The analytics
		/// id joins rank and task id, e.g. rank 2 task 3 gives "2.3".
		/// </summary>
		void OnComlete(LogicRankAchievementsTask task)
		{
			PersistentCore.instance.Analytics.GameEvent("Achievement Completed",
				new GameEventParam("Level", gameCore.playerProfile.level),
				new GameEventParam("Achievement id", data.currentRank.ToString() + "." + task.id.ToString()));

			var currentTaskIdx = GetIdxOfTask(task);
			bannerOn = true;
			// The rankAchievements index doubles as the index into rankAchievementsSocial, so both
			// tables must keep the same row order.
			SocialNetworkAchievement(currentTaskIdx, 100);
			AchievementComplete.Dispatch();
		}

		void GoNextRank()
		{
			// At maxRank the rank stays and the fully claimed tasks remain; only the view
			// refreshes.
			if (data.currentRank < maxRank)
			{
				tasks.Clear();
				data.currentRank++;
				AddTaskForCurrentRank();
				var rankReward = DataTables.instance.rankReward;
				// Read after the increment, so this is the reward of the newly reached rank, e.g.
				// moving from 1 to 2 shows rankReward[2].
				var money = rankReward[data.currentRank].reward;
				Presenter.RankLevelUp(money, data.currentRank);
				RankUpdated.Dispatch(data.currentRank);
			}
			else
				Presenter.UpdateIfVisible();
		}

		/// <summary>
		/// Matches both type and id, e.g. a HarvestFruits event for id 4 only advances the id-4
		/// task; IncrementTask below ignores id.
		/// </summary>
		void IncrementTaskWithId(RankAchievementType type, int id, int value)   
		{
			// ToArray takes a copy of the matches, so the loop does not enumerate the live list
			// while steps are applied.
			var availableTasks = tasks.Where(task => task.type == type && task.id == id).ToArray();
			foreach (var task in availableTasks)
				task.CompleteSteps(value);
		}

		void IncrementTask(RankAchievementType type, int value)
		{
			var availableTasks = tasks.Where(task => task.type == type).ToArray();
			foreach (var task in availableTasks)
				task.CompleteSteps(value);
		}

		/// <summary>
		/// Re-reports every done achievement at 100 percent to the social networks.
		/// </summary>
		public void SyncAllAchievements()
		{
			var indices = GetAllIndicesOfCompletedTasks();
			bannerOn = false;
			foreach (var idx in indices)
				SocialNetworkAchievement(idx, 100);
		}

		/// <summary>
		/// percent runs from 0 to 100. A negative idx, which GetIdxOfTask returns when no row
		/// matched, only logs an error, as does an idx past the end of the social table.
		/// </summary>
		void SocialNetworkAchievement(int idx, float percent = 100)   //из 0 - 100%
		{
			var socialMgr = SocialManager;
			var achievementsSocialTable = DataTables.instance.rankAchievementsSocial;
			if (idx < 0)
			{
				Debug.LogError("AchievementProgress : idx < 0");
				return ;
			}
			if (idx < achievementsSocialTable.Length)
			{
				var achievementId = achievementsSocialTable[idx].googlePlayID;
				var taskData = DataTables.instance.rankAchievements[idx];
				Debug.LogFormat("Going to report achievement id {0}, type {1}, id {2}, goal {3}", achievementId,
					taskData.type, taskData.id, taskData.goal);
				// Reports to each network that supports achievements.
				var synchronizedNetworks = socialMgr.GetAvailableNetworks(NetworkFeatures.SupportsAchievements, true);
				foreach (var network in synchronizedNetworks)
					network.ReportAchievement(achievementId, percent);
			}
			else
			{
				Debug.LogError("AchievementProgress : idx out of bounds");
			}
		}
		#endregion

		public void GoNextRunkIfNecessary()
		{
			try
			{
				// An empty tasks list also satisfies this check, so the rank advances. Exceptions
				// from GoNextRank, such as a missing reward row, are only logged.
				if (tasks.Count == claimedCount)
				{
					GoNextRank();
				}
			}
			catch(Exception ex)
			{
				Debug.LogError("GoNextRunkIfNecessary exception : " + ex.Message);
			}
		}

		#region Notifications

		/// <summary>
		/// The presenter update and AchievementClaimed run after a claim and after an out-of-range
		/// idx, but not after the not-claimable return.
		/// </summary>
		public void OnClaim(int idx)
		{
			if (idx < tasks.Count)
			{
				var item = tasks[idx];
				// A task pays its reward only once, and only after it is completed.
				if (item.claimed || !item.completed)
				{
					Debug.LogError("LogicRankAchievement::OnCliam task not claimable");
					return;
				}
				item.claimed = true;
				playerProfile.AddFitBucks(item.reward, new MoneyInfo("Achievement Complete", "task_" +  idx.ToString()), true, false);
				// Claiming the last open task moves straight to the next rank.
				if (tasks.Count == claimedCount)
				{
					GoNextRank();
				}
			}
			else
				Debug.LogError("LogicRankAchievement::OnCliam wrong idx");
			Presenter.UpdateIfVisible();
			AchievementClaimed.Dispatch();
		}

		/// <summary>
		/// Pays the reward of the current rank, which after GoNextRank is the rank just reached; a
		/// rank with no reward row pays nothing.
		/// </summary>
		public void OnCliamLevelUp()
		{
			var rankReward = DataTables.instance.rankReward;
			if (rankReward.ContainsKey(data.currentRank))
			{
				var reward = rankReward[data.currentRank].reward;
				playerProfile.AddFitBucks(reward, new MoneyInfo("Achievement Rank Reached", "rank_" + data.currentRank.ToString()), true, false);
			}
		}

		void PurchaseEquipDecor(EstateType estateType)
		{
			// Equipment advances both its id-specific task and the total; decor advances only the
			// total; other subtypes are ignored.
			if(estateType.itemType == EstateType.Subtype.Equip)
			{
				IncrementTaskWithId(RankAchievementType.BuyEquip, estateType.id, 1);
				IncrementTask(RankAchievementType.BuyEquipTotal, 1);
			}
			else if(estateType.itemType == EstateType.Subtype.Decor)
			{
				IncrementTask(RankAchievementType.BuyDecorTotal, 1);
			}
		}

		void EarnCoins(int coins)
		{
			IncrementTask(RankAchievementType.EarnCoins, coins);
		}

		void CompleteDailyActivity()
		{
			IncrementTask(RankAchievementType.CompleteDailyActivitiesTotal, 1);
		}

		void TrainVisitor()
		{
			IncrementTask(RankAchievementType.TrainVisitors, 1);
		}

		void GetDailyBonus()
		{
			IncrementTask(RankAchievementType.GetDailyBonus, 1);
		}

		void WatchAd()
		{
			IncrementTask(RankAchievementType.WatchAd, 1);
		}

		void CompleteLaneQuest()
		{
			IncrementTask(RankAchievementType.CompleteLaneQuest, 1);
		}

		void TrainSportsman(PersonSportsman person, SportsmanType type)
		{
			IncrementTask(RankAchievementType.TrainSportsmen, 1);
		}

		void BuySportsman()
		{
			IncrementTask(RankAchievementType.BuySportsmen, 1);
		}

		void SellSportsman()
		{
			IncrementTask(RankAchievementType.SellSportsmen, 1);
		}

		void BuySportResource()
		{
			IncrementTask(RankAchievementType.BuySportResource, 1);
		}

		void MakeJuice(int id)
		{
			// The incoming id is shifted down by 26 before matching task ids, e.g. id 27 advances
			// the task with id 1.
			IncrementTaskWithId(RankAchievementType.MakeJuice, id - 26, 1);
		}

		void HarvestFruit(int id, int count)
		{
			// The count is added as steps in one call, e.g. harvesting 3 fruits of id 2 adds 3 to
			// the id-2 task.
			IncrementTaskWithId(RankAchievementType.HarvestFruits, id, count);
		}

		void CompleteJuiceQuest()
		{
			IncrementTask(RankAchievementType.CompleteJuiceQuest, 1);
		}

		#endregion

		#region Implementation of IPersistent

		string IPersistent.propertyName
		{
			get { return "RankAchievements"; }
		}

		Type IPersistent.propertyType
		{
			get { return typeof(RankAchievementsData); }
		}

		/// <summary>
		/// Used when there is no save; the starting rank comes from the defaults of
		/// RankAchievementsData.
		/// </summary>
		void IPersistent.InitDefaultData()
		{
			data = new RankAchievementsData();
			UpdateTasks();
		}

		bool IPersistent.Deserialize(object obj)
		{
			// Any other object type is rejected with false and leaves data and tasks as they were.
			if (obj is RankAchievementsData)
			{
				data = (RankAchievementsData)obj;
				foreach (var taskData in data.tasksData)
					tasks.Add(new LogicRankAchievementsTask(taskData, OnComlete));
				return true;
			}
			return false;
		}

		object IPersistent.Serialize()
		{
			// tasks holds the live progress, so tasksData is rebuilt from it on each save; the
			// object returned is data itself.
			data.tasksData.Clear();
			foreach (var task in tasks)
				data.tasksData.Add(task.data);
			return data;
		}

		void IPersistent.OnPreLoad()
		{
		}

		void IPersistent.OnLoaded(bool success)
		{
			// A failed deserialize can leave data null, so fresh data is made here before tasks
			// are filled.
			if (data == null)
			{
				data = new RankAchievementsData();
			}
			UpdateTasks();
		}

		void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			// mb broken ranks – updating them
			var tasksData = data.tasksData;
			// At rank 5, saved HarvestFruits task rows with id 5 are rewritten to id 4.
			if (currentRank == 5)
			{
				foreach (var taskData in tasksData)
				{
					if (taskData.task.type == RankAchievementType.HarvestFruits && taskData.task.id == 5)
					{
						taskData.task.id = 4;
					}
				}
			}
			AchievementClaimed.Dispatch();
		}

		void IPersistent.OnLoadSkipped()
		{
		}

		#endregion
	}
}
