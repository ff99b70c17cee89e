/*
 * Builds and owns the quest subsystems: tutorial, visitor, juice and daily quest managers, the
 * exercise equipment selector and the daily bonus. PreStart creates them, and Persistents exposes
 * five of them for persistence. Daily and visitor quest completions are reported to statistics,
 * whose exercise, stat and quest updates flow back into the daily quest manager. Timed quests
 * register and unregister through static events and are ticked every Update. After the game
 * starts, a coroutine updates the next-day detector, which is shared with the daily bonus, once a
 * second.
 */
using System.Collections;
using System.Collections.Generic;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyBonus;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Tutorial;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Statistics;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Facade
{
	public class LogicQuests : LogicComponent<PresentationQuests, LogicQuests>, IPersistentMulti
	{
		private StatisticsLogic statistics;

		private IPersistent[] persistentInterfaces;

		private NextDayDetector nextDayDetector;

		/// <summary>
		/// Quests registered through SubscribeTimeUpdate. Each one gets UpdateTime once per frame.
		/// </summary>
		private List<IBaseQuestLogicTime> questTimers = new List<IBaseQuestLogicTime>();

		[Inject]
		public IInjectionBinder Binder
		{
			get;
			set;
		}

		public ExerciseEquipSelector exerciseEquipSelector
		{
			get;
			private set;
		}

		public VisitorQuestsManager visitorQuests
		{
			get;
			private set;
		}

		public DailyQuestManager dailyQuests
		{
			get;
			private set;
		}

		public JuiceQuestManager juiceQuests
		{
			get;
			private set;
		}

		public TutorManager tutorial
		{
			get;
			private set;
		}

		public DailyBonusLogic dailyBonusNew
		{
			get;
			private set;
		}

		public IPersistent[] Persistents => persistentInterfaces;

		/// <summary>
		/// The detector must exist before DailyBonusLogic receives it. The tutorial gets the
		/// injected Binder before it is stored.
		/// </summary>
		protected override void PreStart()
		{
			nextDayDetector = new NextDayDetector();
			TutorManager tutorManager = new TutorManager(gameCore);
			tutorManager.Binder = Binder;
			tutorial = tutorManager;
			exerciseEquipSelector = new ExerciseEquipSelector();
			visitorQuests = new VisitorQuestsManager(gameCore);
			juiceQuests = new JuiceQuestManager(gameCore);
			dailyQuests = new DailyQuestManager(gameCore);
			dailyBonusNew = new DailyBonusLogic(gameCore, nextDayDetector);
			// Persistence units in the order Persistents hands them out. The exercise equipment
			// selector is not among them.
			persistentInterfaces = new IPersistent[5]
			{
				visitorQuests,
				dailyQuests,
				dailyBonusNew,
				tutorial,
				juiceQuests
			};
			dailyQuests.OnQuestCompleted_Callback += OnDailyQuestCompleted;
			visitorQuests.OnQuestCompleted_Callback += OnVisitorQuestCompleted;
			// Kept in a field so CleanUp detaches from and destroys the same statistics object.
			statistics = gameCore.statistics;
			statistics.OnStatisticsUpdated_EndExercise += dailyQuests.OnStatisticsUpdated_EndExercise;
			statistics.OnStatisticsUpdated_StatsUp += dailyQuests.OnStatisticsUpdated_StatsUp;
			statistics.OnStatisticsUpdated_QuestCompleted += dailyQuests.OnStatisticsUpdated_QuestCompleted;
			StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event += OnSubscribeTimeUpdate;
			StaticEvent<UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event += OnUnSubscribeTimeUpdate;
			gameCore.onGameStarted += OnGameStarted;
		}

		/// <summary>
		/// Runs after PreStart has built the managers it starts.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			dailyQuests.Start();
			visitorQuests.Start();
		}

		protected override void CleanUp()
		{
			// Handlers are detached before the managers are destroyed, so no callback reaches a
			// destroyed manager.
			base.CleanUp();
			gameCore.onGameStarted -= OnGameStarted;
			dailyQuests.OnQuestCompleted_Callback -= OnDailyQuestCompleted;
			visitorQuests.OnQuestCompleted_Callback -= OnVisitorQuestCompleted;
			statistics.OnStatisticsUpdated_EndExercise -= dailyQuests.OnStatisticsUpdated_EndExercise;
			statistics.OnStatisticsUpdated_StatsUp -= dailyQuests.OnStatisticsUpdated_StatsUp;
			statistics.OnStatisticsUpdated_QuestCompleted -= dailyQuests.OnStatisticsUpdated_QuestCompleted;
			StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event -= OnSubscribeTimeUpdate;
			StaticEvent<UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event -= OnUnSubscribeTimeUpdate;
			persistentInterfaces = null;
			juiceQuests.OnDestroy();
			juiceQuests = null;
			visitorQuests.OnDestroy();
			visitorQuests = null;
			statistics.Destroy();
			statistics = null;
			dailyQuests.OnDestroy();
			dailyQuests = null;
			dailyBonusNew.Destroy();
			dailyBonusNew = null;
			tutorial.Destroy();
			tutorial = null;
		}

		protected override void Update()
		{
			base.Update();
			// Indexed loop over the live list, which the subscribe handlers change.
			for (int i = 0; i < questTimers.Count; i++)
			{
				questTimers[i].UpdateTime();
			}
		}

		private void OnDailyQuestCompleted(BaseQuestLogic<DailyQuestData> quest)
		{
			statistics.OnQuestCompleted(quest.Type);
		}

		private void OnVisitorQuestCompleted(BaseQuestLogic<VisitorQuestData> quest)
		{
			statistics.OnQuestCompleted(quest.Type);
		}

		/// <summary>
		/// Rejects a quest that is already registered (same reference), logging an error instead of
		/// ticking it twice.
		/// </summary>
		private void OnSubscribeTimeUpdate(IBaseQuestLogicTime quest)
		{
			foreach (IBaseQuestLogicTime questTimer in questTimers)
			{
				if (questTimer == quest)
				{
					Debug.LogError("trying to add quest second time");
					return;
				}
			}
			questTimers.Add(quest);
		}

		private void OnUnSubscribeTimeUpdate(IBaseQuestLogicTime quest)
		{
			foreach (IBaseQuestLogicTime questTimer in questTimers)
			{
				if (questTimer == quest)
				{
					// Returns right after Remove so the foreach never advances over the changed
					// list.
					questTimers.Remove(questTimer);
					return;
				}
			}
			Debug.LogError("Can't unsubscribe");
		}

		/// <summary>
		/// Starts the detector job whether or not this is a fresh install.
		/// </summary>
		private void OnGameStarted(bool isFreshInstall)
		{
			Coroutiner.StartCoroutine(NextDayDetectorUpdateJob());
		}

		private IEnumerator NextDayDetectorUpdateJob()
		{
			// Waits one frame before the first update, then updates every second until the
			// coroutine is stopped.
			yield return null;
			while (true)
			{
				nextDayDetector.Update();
				yield return new WaitForSeconds(1f);
			}
		}
	}
}
