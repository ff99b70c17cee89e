/*
 * Tracks rank achievements. For the current rank it builds one task per matching row of the
 * rankAchievements table, advances those tasks from static game events, and reports completed ones
 * to social networks by their table index. Claiming a task pays FitBucks through Rewarder, and
 * once every task of the rank is claimed the rank rises and the next rank's tasks replace the old
 * ones. The task list, the save model and the current rank are shared state: tasks come either
 * from save data in Deserialize or from the table in UpdateTasks, and Serialize writes them back
 * in list order. Event handlers are added in PreStart and removed in CleanUp.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.RankAchievement;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.Utils;
using static GalraLio.Debug;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.Logic.Achievements.Facade
{
	/// <summary>
	/// Persisted as a RankAchievementsSaveModel; a task's position in tasks is also the index
	/// OnClaim receives and the tag in its spending info.
	/// </summary>
	public class LogicRankAchievements : LogicComponent<PresentationRankAchievements, LogicRankAchievements>,
		IPersistent<RankAchievementsSaveModel>
	{
		[Inject]            public Core.Game                         Game               { get; set; }
		[Inject]            public IPlayerProfileManager             PlayerProfile      { get; set; }
		[Inject]            public AchievementComplete               AchievementComplete{ get; set; }
		[Inject]            public AchievementClaimed                AchievementClaimed { get; set; }
		[Inject]            public RankUpdated                       RankUpdated        { get; set; }
		[Inject]            public ISocialManager                    SocialManager      { get; set; }
		[Inject]            public IRewarder                         Rewarder           { get; set; }

		private bool bannerOn
		{
			set => SetBannerOn(value);
		}

		/// <summary>
		/// Claimed over total, e.g. 2 claimed of 5 tasks gives "2/5"; completed but unclaimed tasks
		/// do not count.
		/// </summary>
		public string completedRatio => GetCompletedRatio();
		public int completedCount => tasks.Count(t => t.completed);
		public int claimedCount => tasks.Count(t => t.claimed);
		public string rankName => GetRankName();
		/// <summary>
		/// Reads 0 until a save model exists, while other members read data.currentRank directly
		/// and need data to be set.
		/// </summary>
		public int currentRank => data?.currentRank ?? 0;
		public int UnlockLevel => 0;

		private RankAchievementsSaveModel data;
		/// <summary>
		/// Highest rank in the table, set in Start; GoNextRank will not advance beyond it.
		/// </summary>
		private int                     maxRank = 0;
		/// <summary>
		/// Tasks of the current rank only, in table order when built fresh or in saved order when
		/// loaded.
		/// </summary>
		public List<LogicRankAchievementsTask> tasks = new List<LogicRankAchievementsTask>();

		/// <summary>
		/// Every subscription here has a matching removal in CleanUp; the events are static, so a
		/// missed removal would keep this instance receiving them.
		/// </summary>
		protected override void PreStart()
		{
			StaticEvent<EquipDecorPurchase.Delegate, EstateType>.Event += PurchaseEquipDecor;
			StaticEvent<EarnCoins.Delegate, int>.Event += EarnCoins;
			StaticEvent<CompleteDailyActivity.Delegate>.Event += CompleteDailyActivity;
			StaticEvent<TrainVisitor.Delegate>.Event += TrainVisitor;
			StaticEvent<WatchAd.Delegate>.Event += WatchAd;
			StaticEvent<CompleteLaneQuest.Delegate>.Event += CompleteLaneQuest;
			StaticEvent<BuySportsman.Delegate>.Event += BuySportsman;
			StaticEvent<SellSportsman.Delegate>.Event += SellSportsman;
			StaticEvent<BuySportResource.Delegate, SportResourceShopItem>.Event += BuySportResource;
			StaticEvent<MakeJuice.Delegate, StorableType>.Event += MakeJuice;
			StaticEvent<HarvestFruits.Delegate, StorableType, int>.Event += HarvestFruit;
			StaticEvent<CompleteJuiceQuest.Delegate>.Event += CompleteJuiceQuest;
			StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += TrainSportsman;
		}

		protected override void CleanUp()
		{
			StaticEvent<EquipDecorPurchase.Delegate, EstateType>.Event -= PurchaseEquipDecor;
			StaticEvent<EarnCoins.Delegate, int>.Event -= EarnCoins;
			StaticEvent<CompleteDailyActivity.Delegate>.Event -= CompleteDailyActivity;
			StaticEvent<TrainVisitor.Delegate>.Event -= TrainVisitor;
			StaticEvent<WatchAd.Delegate>.Event -= WatchAd;
			StaticEvent<CompleteLaneQuest.Delegate>.Event -= CompleteLaneQuest;
			StaticEvent<BuySportsman.Delegate>.Event -= BuySportsman;
			StaticEvent<SellSportsman.Delegate>.Event -= SellSportsman;
			StaticEvent<BuySportResource.Delegate, SportResourceShopItem>.Event -= BuySportResource;
			StaticEvent<MakeJuice.Delegate, StorableType>.Event -= MakeJuice;
			StaticEvent<HarvestFruits.Delegate, StorableType, int>.Event -= HarvestFruit;
			StaticEvent<CompleteJuiceQuest.Delegate>.Event -= CompleteJuiceQuest;
			StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= TrainSportsman;
		}

		protected override void Start()
		{
			var achievements = DataTables.instance.rankAchievements;
			// Max throws on an empty sequence, so the table must hold at least one row.
			maxRank = achievements.Max(item => item.rank);
		}

		private void SetBannerOn(bool value)
		{
		}

		/// <summary>
		/// Returns an empty string when the current rank has no row in rankReward.
		/// </summary>
		private string GetRankName()
		{
			var rankTable = DataTables.instance.rankReward;
			if(rankTable.ContainsKey(data.currentRank))
				return Loc.Get("AchievementsTrainerRankName") + " " + Loc.Get(rankTable[data.currentRank].name);
			else
				return "";
		}

		private string GetCompletedRatio()
		{
			return claimedCount + "/" + tasks.Count;
		}

		private void UpdateTasks()
		{
			// Only an empty list is filled, so tasks restored by Deserialize are not built a
			// second time.
			if(tasks.Count == 0)
			{
				AddTaskForCurrentRank();
			}
		}

		private void AddTaskForCurrentRank()
		{
			// Outside main mode no tasks are built and the list stays empty.
			if (!Game.IsInMainMode)
				return;
			RankAchievementTableData[] dataTable = DataTables.instance.rankAchievements;
			foreach(RankAchievementTableData tableData in dataTable)
			{
				if(tableData.rank == data.currentRank)
				{
					var taskData = new RankAchievementsTaskData() {task = tableData};
					LogicRankAchievementsTask task = new LogicRankAchievementsTask(taskData, OnComplete);
					// The parameter is copied onto the task so IncrementTaskWithParameter can
					// match it.
					task.parameter = taskData.task.parameter;
					Binder.injector.Inject(task);
					tasks.Add(task);
				}
				
			}
		}

		/// <summary>
		/// Collects table indices to report: every row below the current rank counts as done, plus
		/// the rows of completed current-rank tasks. E.g. rows with ranks 0,0,1,1,2 and current
		/// rank 2 give 0,1,2,3, then 4 if that task is completed.
		/// </summary>
		private List<int> GetAllIndicesOfCompletedTasks()
		{
			List<int> result = new List<int>();
			RankAchievementTableData[] achievements = DataTables.instance.rankAchievements;
			for (int i = 0; i < achievements.Length; ++i)
			{
				RankAchievementTableData item = achievements[i];
				if(item.rank < currentRank)
					result.Add(i);
			}

			foreach (LogicRankAchievementsTask task in tasks)
			{
				if (task.completed)
				{
					var idx = GetIdxOfTask(task);
					if (idx >= 0)
						result.Add(idx);
				}
			}
			
			return result;
		}

		/// <summary>
		/// Maps a task back to its row index in rankAchievements. Rows of the current rank are
		/// narrowed by type; a single match is taken as is, otherwise type, id and goal must all
		/// equal the task's own row. Returns -1 when nothing matches.
		/// </summary>
		private int GetIdxOfTask(LogicRankAchievementsTask task)
		{
			RankAchievementTableData[] achievements = DataTables.instance.rankAchievements;
			RankAchievementTableData[] rankTasks = achievements.Where(item => item.rank == currentRank).ToArray();
			if (rankTasks == null || rankTasks.Length == 0)
			{
				LogError("GetIdxOfTask : no tasks for current rank – " + currentRank);
				return -1;
			}
			
			RankAchievementTableData[] withRightType = rankTasks.Where(item => item.type == task.type).ToArray();
			if (withRightType.Length == 0)
			{
				LogErrorFormat("GetIdxOfTask : IMPOSIBRU task not found in table rank - {0}, type - {1}", currentRank, task.type);
				return -1;
			}

			if (withRightType.Length == 1)
			{
				return GetIdxOfTaskData(withRightType[0]);
			}

			for (int i = 0; i < withRightType.Length; i++)
			{
				RankAchievementTableData taskData = withRightType[i];
				RankAchievementTableData taskParametrs = task.data.task;
				
				if (taskData.type == taskParametrs.type && taskData.id == taskParametrs.id &&
				    taskData.goal == taskParametrs.goal)
				{
					return GetIdxOfTaskData(taskData);
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns the first position whose row is == to the given one, or -1.
		/// </summary>
		private int GetIdxOfTaskData(RankAchievementTableData taskData)
		{
			RankAchievementTableData[] data = DataTables.instance.rankAchievements;
			for (int i = 0; i < data.Length; i++)
			{
				if (data[i] == taskData)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Called by a task when it completes; reports it at full progress under its table index,
		/// and a -1 index is only logged by SocialNetworkAchievement.
		/// </summary>
		private void OnComplete(LogicRankAchievementsTask task)
		{
			Analytics.GameEvent("Achievement Completed",
				new GameEventParam("Level", PlayerProfile.level),
				new GameEventParam("Achievement id", data.currentRank + "." + task.id));

			var rankId = GetIdxOfTask(task); //выясняем те ли данные
			
			bannerOn = true;
			SocialNetworkAchievement(rankId, 100f);
			AchievementComplete.Dispatch();
		}

		/// <summary>
		/// Clears and rebuilds tasks for the next rank, then reads that rank's reward with the
		/// rankReward indexer, which throws if the rank has no row. At the top rank it only
		/// refreshes the view.
		/// </summary>
		private void GoNextRank()
		{
			if(data.currentRank < maxRank)
			{
				tasks.Clear();
				data.currentRank++;
				AddTaskForCurrentRank();
				var rankTable = DataTables.instance.rankReward;
				int value = rankTable[data.currentRank].reward;
				presenter.RankLevelUp(value, data.currentRank);
				RankUpdated.Dispatch(data.currentRank);
			}
			else
			{
				presenter.UpdateIfVisible();
			}
		}

		private void IncrementTaskWithId(RankAchievementType type, int id, int value)
		{
			// Filtered into an array with ToArray before stepping, so the loop does not enumerate
			// tasks lazily while CompleteSteps runs.
			var filtered = tasks.Where(task => task.type == type && task.id == id).ToArray();
			foreach (var t in filtered)
				t.CompleteSteps(value);
		}

		private void IncrementTaskWithParameter(RankAchievementType type, string parameter, int value)
		{
			var filtered = tasks.Where(task => task.type == type && task.parameter == parameter).ToArray();
			foreach (var t in filtered)
				t.CompleteSteps(value);
		}

		private void IncrementTask(RankAchievementType type, int value)
		{
			var filtered = tasks.Where(task => task.type == type).ToArray();
			foreach (var t in filtered)
				t.CompleteSteps(value);
		}

		/// <summary>
		/// Reports every row GetAllIndicesOfCompletedTasks returns, each at full progress.
		/// </summary>
		public void SyncAllAchievements()
		{
			var completedTasks = GetAllIndicesOfCompletedTasks();
			bannerOn = false;
			foreach (int idx in completedTasks)
				SocialNetworkAchievement(idx);
		}

		/// <summary>
		/// idx indexes both rankAchievementsSocial and rankAchievements, so their rows must line
		/// up; only networks that support achievements and are logged in get the report.
		/// </summary>
		private void SocialNetworkAchievement(int idx, float percent = 100f)
		{
			ISocialManager socialManager = SocialManager;
			var socialDataTable = DataTables.instance.rankAchievementsSocial;
			if (idx < 0)
				Debug.LogError("AchievementProgress : idx < 0");
			else if (idx < socialDataTable.Length)
			{
				var achievementId = socialDataTable[idx].googlePlayID;
				var taskData = DataTables.instance.rankAchievements[idx];
				
				LogFormat("Going to report achievement id {0}, type {1}, id {2}, goal {3}", achievementId, taskData.type, taskData.id, taskData.goal);
				
				foreach (var socialNetwork in socialManager.GetAll(network => network.SupportsAchievements, onlyLoggedIn: true))
				{
					socialNetwork.ReportAchievement(achievementId, percent);
				}
			}
			else
			{
				Debug.LogError("AchievementProgress : idx out of bounds");
			}
		}

		/// <summary>
		/// Advances only when every task is claimed, and an empty list also counts since 0 equals
		/// 0. Exceptions, such as a missing rankReward row, are logged instead of thrown.
		/// </summary>
		public void GoNextRunkIfNecessary()
		{
			try
			{
				if(tasks.Count == claimedCount)
				{
					GoNextRank();
				}
			}
			catch(System.Exception e)
			{
				Debug.LogError("GoNextRunkIfNecessary exception : " + e.Message);
			}
		}

		/// <summary>
		/// Claims the task at that list position; the view refresh and AchievementClaimed dispatch
		/// at the end run even when idx is out of range.
		/// </summary>
		public void OnClaim(int idx)
		{
			if (idx < tasks.Count)
			{
				var task = tasks[idx];
				// A task pays its reward only once, and only after it is completed.
				if (task.claimed || !task.completed)
				{
					Debug.LogError("LogicRankAchievement::OnCliam task not claimable");
					return;
				}
				task.claimed = true;
				Rewarder.GiveReward(new CurrencyReward(task.reward.Of<Currencies.FitBucks>(),
					new SpendingInfo("Achievement Complete", "task_" + idx)));

				// Claiming the last task moves straight to the next rank.
				if (tasks.Count == claimedCount)
				{
					GoNextRank();
				}
			}
			else
				Debug.LogError("LogicRankAchievement::OnCliam wrong idx");
			presenter.UpdateIfVisible();
			AchievementClaimed.Dispatch();
		}

		/// <summary>
		/// Pays the reward of the rank now held, and pays nothing when that rank has no rankReward
		/// row.
		/// </summary>
		public void OnClaimLevelUp()
		{
			var rankTable = DataTables.instance.rankReward;
			if (rankTable.ContainsKey(data.currentRank))
			{
				int value = rankTable[data.currentRank].reward;
				Rewarder.GiveReward(new CurrencyReward(value.Of<Currencies.FitBucks>(),
					new SpendingInfo("Achievement Rank Reached", "rank_" + data.currentRank)));
			}
		}

		private void PurchaseEquipDecor(EstateType estateType)
		{
			// Training equipment counts toward both the per-id task and the total, while decor
			// counts only toward its total.
			if (estateType.itemType == EstateType.Subtype.Training)
			{
				this.IncrementTaskWithId(RankAchievementType.BuyEquip, estateType.id, 1);
				this.IncrementTask(RankAchievementType.BuyEquipTotal, 1);
			}
			else if (estateType.itemType == EstateType.Subtype.Decor)
			{
				this.IncrementTask(RankAchievementType.BuyDecorTotal, 1);
			}
		}

		private void EarnCoins(int coins)
		{
			// Steps by the amount earned, so 50 coins add 50 steps.
			IncrementTask(RankAchievementType.EarnCoins, coins);
		}

		private void CompleteDailyActivity()
		{
			IncrementTask(RankAchievementType.CompleteDailyActivitiesTotal, 1);
		}

		private void TrainVisitor()
		{
			IncrementTask(RankAchievementType.TrainVisitors, 1);
		}

		private void WatchAd()
		{
			IncrementTask(RankAchievementType.WatchAd, 1);
		}

		private void CompleteLaneQuest()
		{
			IncrementTask(RankAchievementType.CompleteLaneQuest, 1);
		}

		private void TrainSportsman(PersonSportsman person, SportsmanType type)
		{
			 IncrementTask(RankAchievementType.TrainSportsmen, 1);
		}

		private void BuySportsman()
		{
			 IncrementTask(RankAchievementType.BuySportsmen, 1);
		}

		private void SellSportsman()
		{
			IncrementTask(RankAchievementType.SellSportsmen, 1);
		}

		private void BuySportResource(SportResourceShopItem item)
		{
			IncrementTask(RankAchievementType.BuySportResource, 1);
		}

		private void MakeJuice(StorableType id)
		{
			// Matched by the storable id string rather than by the numeric task id.
			IncrementTaskWithParameter(RankAchievementType.MakeJuice, id.Id, 1);
		}

		private void HarvestFruit(StorableType id, int count)
		{
			// Advances by the harvested count rather than by 1.
			IncrementTaskWithParameter(RankAchievementType.HarvestFruits, id.Id, count);
		}

		private void CompleteJuiceQuest()
		{
			IncrementTask(RankAchievementType.CompleteJuiceQuest, 1);
		}
		
		#region IPersistent

		void IPersistent.InitDefaultData()
		{
			data = new RankAchievementsSaveModel(); 
			UpdateTasks();
		}

		/// <summary>
		/// Rebuilds tasks from saved task data only in main mode. Each task's parameter comes from
		/// the table row of the current rank with the same type, and if several rows share that
		/// type the last one wins. Always reports success.
		/// </summary>
		bool IPersistent<RankAchievementsSaveModel>.Deserialize(RankAchievementsSaveModel obj)
		{
			data = obj;
			
			if (Game.IsInMainMode)
			{
				foreach(RankAchievementsTaskData taskData in data.tasksData)
				{
					var task = new LogicRankAchievementsTask(taskData, OnComplete);
					Binder.injector.Inject(task);
					tasks.Add(task);
					RankAchievementTableData[] dataTable = DataTables.instance.rankAchievements;
					foreach (RankAchievementTableData tableData in dataTable)
					{
						if (tableData.rank == data.currentRank &&
						    tableData.type == taskData.task.type)
						{
							task.parameter = tableData.parameter;
						}
					}
				}
			}
			return true;
		}

		RankAchievementsSaveModel IPersistent<RankAchievementsSaveModel>.Serialize()
		{
			// Rewrites tasksData from the live list, so the saved order matches the claim indices.
			data.tasksData.Clear();
			foreach (LogicRankAchievementsTask task in tasks)
				data.tasksData.Add(task.data);
			
			return data;
		}

		void IPersistent.OnPreLoad()
		{

		}

		/// <summary>
		/// Runs whether or not loading worked; a missing save model is replaced by a fresh one
		/// before tasks are built.
		/// </summary>
		void IPersistent.OnLoaded(bool success)
		{
			if (data == null)
			{
				data = new RankAchievementsSaveModel();		
			}
			UpdateTasks();
		}

		public Priority LoadPriority => Priority.Simple;

		void IPersistent.OnPostLoad(System.TimeSpan timePassedSinceSave, System.DateTime loadTimeUTC)
		{
			var tasksData = this.data.tasksData;
			// At rank 5, saved HarvestFruits tasks with id 5 are switched to id 4.
			if (currentRank == 5)
			{
				var brokenTasks = tasksData.Where(d => d.task.type == RankAchievementType.HarvestFruits && d.task.id == 5)
					.ToArray();

				foreach (var d in brokenTasks)
					d.task.id = 4;
			}
		}

		void IPersistent.OnLoadSkipped()
		{
			
		}

		#endregion
	}
}
