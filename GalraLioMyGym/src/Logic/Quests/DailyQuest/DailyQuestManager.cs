/*
 * Keeps the player's list of daily quests and tops it up to the count the generator gives for the
 * player's level. It replaces a quest with a recreated one when its time runs out, and replaces
 * backpack quests when a new day starts. When a quest is claimed, it turns the reward into
 * currency, experience and resource rewards. Each quest it creates, recreates or loads is injected
 * through the binder before it joins the list. After most changes it recounts the quests needing
 * attention, dispatches that count and requests a save on the current frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest.Types;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.View;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
	public class DailyQuestManager : BaseQuestManager<DailyQuest, DailyQuestData>, IPersistent<DailyQuestsSaveModel>
	{
		private static int QUEST_COUNT = 6;

		private ISkipSettings cachedQuestSkipSettingss;

		[Inject] public RewardModifiersFactory<DailyQuest> RewardModifierFactory { get; set; }
		[Inject] public QuestSeen<DailyQuest, DailyQuestData> QuestSeen { get; set; }
		[Inject] public DailyQuestReplaced DailyQuestReplaced { get; set; }
		[Inject] public DailyQuestsCountUpdated DailyQuestsCountUpdated { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public IDailyQuestGenerator DailyQuestGenerator { get; set; }
		[Inject] public LogicQuests LogicQuests { get; set; }
		[Inject] public SaveRequested SaveRequested { get; set; }
		[Inject] public IAnalytics Analytics { get; set; }
		[Inject] public IInjectionBinder Binder { get; set; }
		[Inject] public IDateTime DateTime { get; set; }
		[Inject] public NewDayStarted NewDayStarted { get; set; }

		/// <summary>
		/// Seconds of the last claim per quest type, taken from the tick count of the injected
		/// clock's UtcNow. Deserialize replaces this dictionary and Serialize copies it.
		/// </summary>
		public Dictionary<DailyQuestType, double> LastClaimed = new Dictionary<DailyQuestType, double>();
		public Priority LoadPriority => Priority.High;

		/// <summary>
		/// Built from the balance data's daily quest skip settings on first read, then served from
		/// the cached field.
		/// </summary>
		public ISkipSettings QuestSkipSettings
			=> cachedQuestSkipSettingss ?? (cachedQuestSkipSettingss = new BalanceDataSkipSettings(DataTables.instance.balanceData.Quests.DailyQuests.questSkipSettings));

		#region Start/OnDestroy

		/// <summary>
		/// The count is dispatched once at start so listeners have a value before any quest event
		/// arrives.
		/// </summary>
		public override void Start()
		{
			base.Start();
			QuestSeen.AddListener(OnQuestSeen);
			NewDayStarted.AddListener(NewDayHandler);
			CountUpdatedQuests();
		}

		/// <summary>
		/// Removes the same two listeners Start added, before the base teardown runs.
		/// </summary>
		public override void OnDestroy()
		{
			QuestSeen.RemoveListener(OnQuestSeen);
			NewDayStarted.RemoveListener(NewDayHandler);
			base.OnDestroy();
		}

		#endregion Start/OnDestroy

		private void OnQuestSeen(DailyQuest dailyQuest)
		{
			CountUpdatedQuests();
		}

		/// <summary>
		/// A diff below 1 does nothing. The loop walks a copy because ReplaceQuest removes and
		/// inserts entries while it runs. Every quest gets its Grade reset to 0, but only backpack
		/// quests are recreated.
		/// </summary>
		private void NewDayHandler(int diff)
		{
			if (diff < 1) return;
			List<DailyQuest> itemsCopy = new List<DailyQuest>(Quests);
			foreach (DailyQuest dailyQuest in itemsCopy)
			{
				dailyQuest.Grade = 0;

				if (!(dailyQuest is BackPackDailyQuest)) continue;

				DailyQuest newQuest = DailyQuestGenerator.ReCreateQuest(dailyQuest);
				Binder.injector.Inject(newQuest, false);
				ReplaceQuest(dailyQuest, newQuest);
			}
		}

		/// <summary>
		/// The list only grows. If it already holds more quests than the level requires, none are
		/// removed. For example, a level that requires 5 quests with 3 present adds 2.
		/// </summary>
		public void UpdateItemsCount()
		{
			int requiredQuestCount = DailyQuestGenerator.GetQuestsCount(PlayerProfile.level);
			if (quests.Count == requiredQuestCount)
			{
				return;
			}

			if (quests.Count < requiredQuestCount)
			{
				int newItemsCount = requiredQuestCount - quests.Count;
				AddNewQuests(newItemsCount);
			}
		}

		/// <summary>
		/// The old quest is removed before the new one is inserted. Listeners then receive both
		/// quests, and the count is refreshed.
		/// </summary>
		private void ReplaceQuest(DailyQuest old, DailyQuest newone)
		{
			InsertQuest(newone, RemoveQuest(old));
			DailyQuestReplaced.Dispatch(old, newone);
			CountUpdatedQuests();
		}

		/// <summary>
		/// A backpack quest is claimable only if storage has room for the sum of its resource
		/// rewards. For example, items of 3 and 4 need at least 7 free capacity. Every other type
		/// can always be claimed.
		/// </summary>
		public bool CanClaimQuest(DailyQuest quest)
		{
			if (quest.DailyQuestType == DailyQuestType.BackPack)
			{
				int totalAmountBackPackResource = quest.Reward.RewardItems.OfType<ResourceQuestRewardItem>().Sum(item => item.baseReward);
				return Storage.CapacityAvailable >= totalAmountBackPackResource;
			}

			return true;
		}

		/// <summary>
		/// Each generated quest is injected before AddQuest so its injected members are set. One
		/// recount and one save follow the whole batch.
		/// </summary>
		public void AddNewQuests(int count)
		{
			IEnumerable<DailyQuest> newQuests = DailyQuestGenerator.Create(count);
			foreach (var quest in newQuests)
			{
				Binder.injector.Inject(quest, false);
				AddQuest(quest);
			}

			CountUpdatedQuests();
			SaveRequested.Dispatch(SaveType.OnThisFrame);
		}

		protected override void OnQuestCompleted(BaseQuestLogic<DailyQuest, DailyQuestData> quest)
		{
			base.OnQuestCompleted(quest);
			CountUpdatedQuests();
			SaveRequested.Dispatch(SaveType.OnThisFrame);
		}

		/// <summary>
		/// The new quest takes the old one's place first. The base handler is then called with the
		/// old quest.
		/// </summary>
		protected override void OnQuestTimeRunOut(BaseQuestLogic<DailyQuest, DailyQuestData> quest)
		{
			var item = (DailyQuest) quest;
			var newone = DailyQuestGenerator.ReCreateQuest(item);
			Binder.injector.Inject(newone, false);
			ReplaceQuest(item, newone);
			base.OnQuestTimeRunOut(item);
			SaveRequested.Dispatch(SaveType.OnThisFrame);
		}

		/// <summary>
		/// The claim time is stored before any reward is built. Currency rewards with an amount of
		/// 0 or less are dropped, experience is added only when positive, and resource items are
		/// added without an amount check.
		/// </summary>
		protected override void OnQuestClaimed(BaseQuestLogic<DailyQuest, DailyQuestData> quest)
		{
			var item = (DailyQuest) quest;
			QuestRewards sourceReward = quest.Reward;

			LastClaimed[item.DailyQuestType] = TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds;

			List<Reward> rewards = new List<Reward>();
			foreach (CurrencyQuestRewardItem currencyReward in sourceReward.RewardItems.OfType<CurrencyQuestRewardItem>())
			{
				var reward = currencyReward.CalculateTotalReward();
				if (reward.Amount > 0)
				{
					rewards.Add(new Rewards.Types.CurrencyReward(reward, new SpendingInfo("DailyQuest", "DailyQuest"), false));
				}
			}

			if (sourceReward.experience != null && sourceReward.experience.baseReward > 0)
			{
				rewards.Add(new Rewards.Types.ExpReward(sourceReward.experience.baseReward));
			}

			foreach (ResourceQuestRewardItem resReward in sourceReward.RewardItems.OfType<ResourceQuestRewardItem>())
			{
				rewards.Add(new Rewards.Types.ResourcesReward(resReward.resource, resReward.baseReward, new SpendingInfo("DailyQuest", resReward.resource.Id), true));
			}

			if (rewards.Any())
			{
				// All rewards go out in a single call, each with an empty explosion position.
				Rewarder.GiveRewards(rewards.Select(r => new RewardOptions
				{
					Reward = r,
					Explosion = OptionalPosition.Empty,
				})
					.ToList());
			}

			// Backpack claims stop here. They skip analytics, sound, the base claim handling, the
			// save and the recount.
			if (item.DailyQuestType == DailyQuestType.BackPack)
			{
				return;
			}

			Analytics.GameEvent("DailyQuestComplete",
				new GameEventParam("Level", PlayerProfile.level),
				new GameEventParam("Quest Type", item.DailyQuestType.ToString()),
				new GameEventParam("Reward XP amount", quest.Reward.experience),
				new GameEventParam("Reward Coins amount", quest.Reward.coins));

			Sound.instance.Claim(1f);
			base.OnQuestClaimed(quest);
			SaveRequested.Dispatch(SaveType.OnThisFrame);
			CountUpdatedQuests();
		}

		public bool IsAvailableDailyBonus()
		{
			return LogicQuests.DailyBonus.IsAvailable();
		}

		#region Serialize/Deserialize/Load

		void IPersistent.InitDefaultData()
		{
		}

		/// <summary>
		/// Each saved quest is rebuilt with reward modifiers from the factory, injected and added.
		/// A null quest list or claim dictionary is replaced on the save model itself. LastClaimed
		/// ends up referring to the model's dictionary, and the method always reports success.
		/// </summary>
		bool IPersistent<DailyQuestsSaveModel>.Deserialize(DailyQuestsSaveModel persistentData)
		{
			if (persistentData.questsData != null)
			{
				foreach (var questData in persistentData.questsData)
				{
					var modifiers = RewardModifierFactory.CreateListFor(questData);
					var item = DailyQuest.Create(questData, modifiers);
					Binder.injector.Inject(item, false);
					AddQuest(item);
				}
			}
			else
			{
				persistentData.questsData = new List<DailyQuestData>();
			}

			LastClaimed = new Dictionary<DailyQuestType, double>();
			if (persistentData.lastClaimed != null)
			{
				LastClaimed = persistentData.lastClaimed;
			}
			else
			{
				LastClaimed = persistentData.lastClaimed = new Dictionary<DailyQuestType, double>();
			}

			return true;
		}

		/// <summary>
		/// Both collections are copied, so later changes to the live quests or to LastClaimed do
		/// not alter the returned model.
		/// </summary>
		DailyQuestsSaveModel IPersistent<DailyQuestsSaveModel>.Serialize()
		{
			var questsDataCopy = Quests.Select(quest => quest.Serialize()).ToList();
			var lastClaimedCopy = LastClaimed.ToDictionary(entry => entry.Key, entry => entry.Value);
			return new DailyQuestsSaveModel
			{
				questsData = questsDataCopy,
				lastClaimed = lastClaimedCopy
			};
		}

		void IPersistent.OnPreLoad()
		{
		}

		/// <summary>
		/// After a failed load, any quests added so far are cleared. Either way, the list is then
		/// filled to the required count.
		/// </summary>
		void IPersistent.OnLoaded(bool success)
		{
			if (!success)
			{
				quests.Clear();
			}

			UpdateItemsCount();
		}

		void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			foreach (DailyQuest quest in quests)
			{
				quest.OnPostLoad(timePassedSinceSave, loadTimeUTC);
			}
		}

		/// <summary>
		/// When loading is skipped, the list starts empty and is filled to the level's count.
		/// </summary>
		void IPersistent.OnLoadSkipped()
		{
			UpdateItemsCount();
		}

		public bool IsAvailableByLevel()
		{
			return PlayerProfile.level >= DataTables.instance.balanceData.Quests.DailyQuests.startLevel;
		}

		#endregion Serialize/Deserialize/Load

		/// <summary>
		/// A backpack quest counts once it is completed. Any other quest counts while it is new, or
		/// completed but not claimed. For example, one new quest, one completed unclaimed quest and
		/// one claimed quest give 2.
		/// </summary>
		public void CountUpdatedQuests()
		{
			int updatedCount = 0;
			foreach (DailyQuest quest in Quests)
			{
				if (quest.DailyQuestType == DailyQuestType.BackPack)
				{
					if (quest.Completed)
					{
						updatedCount++;
					}
				}
				else if (quest.IsNew || (quest.Completed && !quest.Claimed))
				{
					updatedCount++;
				}
			}

			DailyQuestsCountUpdated.Dispatch(updatedCount);
		}
	}
}
