using System;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityWeld.Binding;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
	/// <summary>
	/// View model for the daily quests window: general quest panels and locked slots go into
	/// DailyQuests, while the single backpack quest is shown through the Backpack* bindings.
	/// </summary>
	[Binding]
	public class DailyQuestsWindowViewModel : WindowViewModel
	{
		// this is a bad solution, but it requires ability to pass UnityEvent via Inspector
		[SerializeField]
		[EditorAssigned]
		private UnityEvent _lootboxClaim;
		
		[Inject] public LogicQuests LogicQuests { get; set; }
		[Inject] public DailyQuestReplaced DailyQuestReplaced { get; set; }
		[Inject] public IStorage Storage { get; set; }
		[Inject] public IDailyQuestGenerator Generator { get; set; }
		[Inject] public NextDayDetector NextDayDetector { get; set; }
		[Inject] public NewDayStarted NewDayStarted { get; set; }
		[Inject] public QuestClaimed<Logic.Quests.DailyQuest.DailyQuest, DailyQuestData> QuestClaimed { get; set; }
		[Inject] public QuestCompleted<Logic.Quests.DailyQuest.DailyQuest, DailyQuestData> QuestCompleted { get; set; }
		[Inject] public WindowRequestSignal WindowRequestSignal { get; set; }

		private float _positionY;

		[Binding] public event Action<Logic.Quests.DailyQuest.DailyQuest, float> BackpackInitialized = (a, b) => { };
		[Binding] public event Action<float> BackpackRefreshed = a => { };
		/// <summary>Raised with the backpack quest when its claim starts the opening.</summary>
		public event Action<Logic.Quests.DailyQuest.DailyQuest> OpenBackpack = q => { };

		[Binding]
		public ObservableList<IDailyQuestPanelViewModel> DailyQuests
		{
			get { return dailyQuests; }
			set
			{
				if (Equals(dailyQuests, value))
				{
					return;
				}

				dailyQuests = value;
				OnPropertyChanged();
			}
		}

		private ObservableList<IDailyQuestPanelViewModel> dailyQuests =
			new ObservableList<IDailyQuestPanelViewModel>();

		[Binding]
		public string BackpackProgress
		{
			get { return backpackProgress; }
			private set
			{
				if (string.Equals(backpackProgress, value, StringComparison.InvariantCulture))
				{
					return;
				}

				backpackProgress = value;
				OnPropertyChanged();
			}
		}

		private string backpackProgress = string.Empty;

		[Binding]
		public bool BackPackQuestIsCompleted =>
			BackpackQuest?.Grade >=
			DataTables.instance.DailyQuestSettings.GetConfig(DailyQuestType.BackPack).maxGrade;

		[Binding]
		public bool BackPackQuestInProgress =>
			!BackPackQuestIsCompleted;

		[Binding]
		public bool StorageIsFull
		{
			get
			{
				// True only when the backpack quest is completed, not past max grade, and its
				// summed resource reward exceeds free capacity; e.g. rewards 30+20=50 with 40 free
				// gives true.
				return BackPackQuestInProgress && (BackpackQuest?.Completed ?? false) &&
				       BackpackQuest?.RewardResource.Sum(entry => entry.Value) > Storage.CapacityAvailable;
			}
		}
		
		[Binding]
		public string BackpackGrade
		{
			get { return backpackGrade; }
			private set
			{
				if (string.Equals(backpackGrade, value, StringComparison.InvariantCulture))
				{
					return;
				}

				backpackGrade = value;
				OnPropertyChanged();
			}
		}

		[Binding]
		public string BackpackTime
		{
			get { return backpackTime; }
			private set
			{
				if (string.Equals(backpackTime, value, StringComparison.InvariantCulture))
				{
					return;
				}

				backpackTime = value;
				OnPropertyChanged();
			}
		}

		[Binding]
		public void OnClickStorageFull()
		{
			WindowRequestSignal.Dispatch(new WindowTypes.Storage());
		}

		[Binding]
		public void TryClaimBackpack()
		{
			// A claim needs a backpack quest with IterationsDone at least IterationsGoal; when
			// storage is full the click does nothing here and OnClickStorageFull is the separate
			// path.
			if (BackpackQuest == null)
			{
				return;
			}

			if (BackpackQuest.IterationsGoal > BackpackQuest.IterationsDone)
			{
				return;
			}

			if (!StorageIsFull)
			{
				_lootboxClaim.Invoke();
				OpenBackpack.Invoke(BackpackQuest);
			}
		}

		private Logic.Quests.DailyQuest.DailyQuest BackpackQuest
		{
			get { return backpackQuest; }
			set
			{
				if (Equals(backpackQuest, value))
				{
					return;
				}

				backpackQuest = value;
				// The three computed bindings read BackpackQuest, so they are raised here rather
				// than from their own getters.
				OnPropertyChanged(nameof(BackPackQuestIsCompleted));
				OnPropertyChanged(nameof(BackPackQuestInProgress));
				OnPropertyChanged(nameof(StorageIsFull));
				OnPropertyChanged();
			}
		}

		private Logic.Quests.DailyQuest.DailyQuest backpackQuest;

		private string backpackGrade = string.Empty;
		private string backpackTime = string.Empty;

		protected override void Start()
		{
			base.Start();
			// Runs before the panels are built so BackpackQuest is set for the BackpackInitialized
			// call at the end; First throws if no backpack quest exists.
			ResetBackPackView();
			NewDayStarted.AddListener(NewDayHandler);
			QuestClaimed.AddListener(OnDailyQuestClaimed);
			QuestCompleted.AddListener(OnDailyQuestCompleted);
			DailyQuestReplaced.AddListener(OnDailyQuestReplaced);

			var generalQuests = LogicQuests.DailyQuests.Quests
				.Where(quest => !(quest.DailyQuestType == DailyQuestType.BackPack))
				.ToList();

			foreach (var dailyQuest in generalQuests)
			{
				DailyQuests.Add(new DailyQuestViewModel(dailyQuest));
			}

			// The backpack quest takes one of the MaxDailyQuests slots, hence the minus one; e.g.
			// 5 max with 2 general quests adds locked slots 2 and 3.
			for (int i = generalQuests.Count; i < Generator.MaxDailyQuests - 1; i++)
			{
				DailyQuests.Add(new LockedDailyQuestViewModel(Generator.SlotUnlockLevel(i)));
			}

			// The progress ratio is computed in float; a zero IterationsGoal gives NaN or infinity
			// rather than an exception.
			BackpackInitialized.Invoke(BackpackQuest, (float) BackpackQuest.IterationsDone / BackpackQuest.IterationsGoal);
		}

		private void NewDayHandler(int daysPassed)
		{
			BackpackInitialized.Invoke(BackpackQuest, (float) BackpackQuest.IterationsDone / BackpackQuest.IterationsGoal);
		}

		private void ResetBackPackView()
		{
			// The reference is re-read from LogicQuests each time, so a replaced backpack quest is
			// picked up here.
			BackpackQuest = LogicQuests.DailyQuests.Quests.First(quest => quest.DailyQuestType.Equals(DailyQuestType.BackPack));
			RefreshBackpackView();
		}

		private void OnDailyQuestReplaced(Logic.Quests.DailyQuest.DailyQuest oldOne, Logic.Quests.DailyQuest.DailyQuest newOne)
		{
			foreach (var panel in DailyQuests)
			{
				panel.OnDailyQuestReplaced(oldOne, newOne);
			}

			if (newOne.DailyQuestType.Equals(DailyQuestType.BackPack))
			{
				ResetBackPackView();
			}
		}

		private void RefreshBackpackView()
		{
			BackpackProgress =
				$"{BackpackQuest.IterationsDone}/{BackpackQuest.IterationsGoal}";
			BackpackGrade =
				$"{BackpackQuest.Grade + 1}/{DataTables.instance.DailyQuestSettings.GetConfig(DailyQuestType.BackPack).maxGrade}";
		}

		private void OnDailyQuestCompleted(Logic.Quests.DailyQuest.DailyQuest dailyQuest)
		{
			foreach (var panel in DailyQuests.OfType<DailyQuestViewModel>())
			{
				panel.OnDailyQuestCompleted(dailyQuest);
			}
		}

		private void OnDailyQuestClaimed(Logic.Quests.DailyQuest.DailyQuest dailyQuest)
		{
			if (BackpackQuest == null)
			{
				return;
			}

			// Runs for any claimed daily quest, not just the backpack one, so its progress shown
			// here is refreshed after every claim.
			ResetBackPackView();
			BackpackRefreshed(BackpackQuest.IterationsDone / (float) BackpackQuest.IterationsGoal);
		}

		protected override void OnDestroy()
		{
			// Null checks cover the case where injection never happened before the object is
			// destroyed.
			QuestClaimed?.RemoveListener(OnDailyQuestClaimed);
			QuestCompleted?.RemoveListener(OnDailyQuestCompleted);
			DailyQuestReplaced?.RemoveListener(OnDailyQuestReplaced);
			NewDayStarted?.RemoveListener(NewDayHandler);
			base.OnDestroy();
		}

		private void Update()
		{
			// Runs every frame; the setter raises a change only when the formatted text differs.
			BackpackTime = NextDayDetector?.TimeToNextDay().GetTimeString() ?? string.Empty;
		}
	}
}
