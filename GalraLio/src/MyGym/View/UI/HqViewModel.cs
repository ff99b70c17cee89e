/*
 * Data-binding view models for an HQ window with category buttons. Each HqCategoryViewModel
 * exposes lock state and an unlock label, raising PropertyChanged so bound UI redraws, and
 * forwards clicks as a window type. In Start, HqViewModel finds its child categories, subscribes
 * to their clicks and assigns the leaderboard, trainers and achievements slots by the window each
 * opens. It then fills their lock data from injected logic objects and repeats this on every
 * level-up signal. Clicks go out through the injected window request signal, and both
 * subscriptions are dropped in OnDestroy.
 */
using JetBrains.Annotations;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
	//Data binding view model
	[Binding, JetBrains.Annotations.UsedImplicitly]
	public class HqCategoryViewModel : MonoBehaviour, INotifyPropertyChanged
	{
		/// <summary>
		/// Raised with the converted window type when the category is clicked; HqViewModel
		/// subscribes in Start.
		/// </summary>
		public event Action<WindowType> ClickAction;

		public PlayMakerWindowType WindowToOpen;

		/// <summary>
		/// Default localization key, replaced by UpdateValues for the staff and leaderboard
		/// categories.
		/// </summary>
		private string lockedTextLocKey = "leaderboardUnlockAt";

		private bool isLocked;
		
		[Binding]
		public bool IsLocked
		{
			get { return isLocked; }
			set
			{
				// Equal values return early, so bound UI is notified only of actual changes.
				if (isLocked == value)
				{
					return;
				}

				isLocked = value;
				OnPropertyChanged("IsLocked");
			}
		}

		private int unlockLevel;
		[Binding]
		public string UnlockString
		{
			// An empty or null key yields an empty label; otherwise it is the localized text, a
			// space, then the level, e.g. if Loc.Get returns "X" and the level is 5, the label is
			// "X 5".
			get
			{
				return !string.IsNullOrEmpty(LockedTextLocKey)
					? string.Format("{0} {1}", Loc.Get(LockedTextLocKey), UnlockLevel)
					: string.Empty;
			}
		}
		
		public int UnlockLevel
		{
			get { return unlockLevel; }
			set
			{
				if(unlockLevel == value)
				{
					return;
				}
				
				unlockLevel = value;
				// UnlockString is built from this value, so its binding is notified too.
				OnPropertyChanged("UnlockString");
				OnPropertyChanged("UnlockLevel");
			}
		}

		public string LockedTextLocKey
		{
			get { return lockedTextLocKey; }
			set
			{
				// The static string.Equals treats two nulls as equal, so setting null twice raises
				// nothing.
				if (string.Equals(lockedTextLocKey, value))
				{
					return;
				}

				lockedTextLocKey = value;
				OnPropertyChanged("UnlockString");
				OnPropertyChanged("LockedTextLocKey");
			}
		}

		[Binding, JetBrains.Annotations.UsedImplicitly]
		public void OnClickAction()
		{
			// With no subscriber the click is ignored.
			if (ClickAction == null)
			{
				return;
			}
			
			ClickAction(WindowToOpen.ToRealType());
		}
		
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			// Copying to a local keeps the handler from becoming null between the check and the
			// call if the last subscriber leaves.
			var handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
	
	//Data binding view model
	[Binding]
	public class HqViewModel : Windows.General.WindowViewModel, INotifyPropertyChanged
	{
		private HqCategoryViewModel staffViewModel;
		public HqCategoryViewModel StaffViewModel
		{
			get
			{
				return staffViewModel;
			}
			set
			{
				// Comparison by object.Equals means reassigning the same category raises no
				// notification.
				if (object.Equals(staffViewModel, value))
				{
					return;
				}

				staffViewModel = value;
				OnPropertyChanged("StaffViewModel");
			}
		}
		
		private HqCategoryViewModel leaderboardViewModel;
		public HqCategoryViewModel LeaderboardViewModel
		{
			get
			{
				return leaderboardViewModel;
			}
			set
			{
				if (object.Equals(leaderboardViewModel, value))
				{
					return;
				}

				leaderboardViewModel = value;
				OnPropertyChanged("LeaderboardViewModel");
			}
		}
		
		private HqCategoryViewModel achievementsViewModel;
		public HqCategoryViewModel AchievementsViewModel
		{
			get
			{
				return achievementsViewModel;
			}
			set
			{
				if (object.Equals(achievementsViewModel, value))
				{
					return;
				}

				achievementsViewModel = value;
				OnPropertyChanged("AchievementsViewModel");
			}
		}
		
		private bool newTrainersAvailable;
		[Binding]
		public bool NewTrainersAvailable { get { return newTrainersAvailable; } set { newTrainersAvailable = value; OnPropertyChanged("NewTrainersAvailable"); } }

		[Inject]
		public WindowRequestSignal WindowRequestSignal { get; set; }

		private LevelUpSignal levelUpSignal;
		[Inject]
		public LevelUpSignal LevelUpSignal
		{
			get { return levelUpSignal; }
			set
			{
				if (object.Equals(levelUpSignal, value))
				{
					return;
				}

				levelUpSignal = value;
				OnPropertyChanged("LevelUpSignal");
			}
		}
		
		private global::GalraLio.MyGym.Logic.Trainers.Facade.LogicTrainers logicTrainers;
		[Inject]
		public global::GalraLio.MyGym.Logic.Trainers.Facade.LogicTrainers LogicTrainers
		{
			get { return logicTrainers; }
			set
			{
				if (object.Equals(logicTrainers, value))
				{
					return;
				}

				logicTrainers = value;
				OnPropertyChanged("LogicTrainers");
			}
		}
		
		private global::GalraLio.MyGym.Data.Leaderboards.Leaderboards leaderboards;
		[Inject]
		public global::GalraLio.MyGym.Data.Leaderboards.Leaderboards Leaderboards
		{
			get { return leaderboards; }
			set
			{
				if (object.Equals(leaderboards, value))
				{
					return;
				}

				leaderboards = value;
				OnPropertyChanged("Leaderboards");
			}
		}

		
		private global::GalraLio.MyGym.Logic.Achievements.Facade.LogicRankAchievements logicRankAchievements;
		[Inject]
		public global::GalraLio.MyGym.Logic.Achievements.Facade.LogicRankAchievements LogicRankAchievements
		{
			get { return logicRankAchievements; }
			set
			{
				if (object.Equals(logicRankAchievements, value))
				{
					return;
				}

				logicRankAchievements = value;
				OnPropertyChanged("LogicRankAchievements");
			}
		}

		protected override void Start()
		{
			base.Start();
			LevelUpSignal.AddListener(OnLevelUp);
			
			// Categories are matched by the window type they open. Other types still get the click
			// handler but fill no slot, and if several children share a type, the last one found
			// wins.
			foreach (var category in GetComponentsInChildren<HqCategoryViewModel>())
			{
				category.ClickAction += ShowWindow;
				switch (category.WindowToOpen.ToRealType())
				{
					case WindowTypes.Leaderboard _:
						LeaderboardViewModel = category;
						break;
					case WindowTypes.Trainers _:
						StaffViewModel = category;
						break;
					case WindowTypes.RankAchievements _:
						AchievementsViewModel = category;
						break;
				}
			}

			// Runs after the loop so the three category slots are set before they are written.
			UpdateValues();
		}

		private void OnLevelUp(int level)
		{
			UpdateValues();
		}

		/// <summary>
		/// Achievements keep their existing key and IsLocked value; only their level is set here.
		/// </summary>
		private void UpdateValues()
		{
			StaffViewModel.LockedTextLocKey = "shopUnlockAt";
			StaffViewModel.UnlockLevel = LogicTrainers.UnlockLevel;
			StaffViewModel.IsLocked = LogicTrainers.IsLocked;
			
			LeaderboardViewModel.LockedTextLocKey = "leaderboardUnlockAt";
			LeaderboardViewModel.UnlockLevel = Leaderboards.UnlockLevel;
			LeaderboardViewModel.IsLocked = Leaderboards.IsLocked;
			
			AchievementsViewModel.UnlockLevel = LogicRankAchievements.UnlockLevel;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Skips removal when the signal was never injected.
			if (LevelUpSignal != null)
			{
				LevelUpSignal.RemoveListener(OnLevelUp);
			}
			
			foreach (var category in GetComponentsInChildren<HqCategoryViewModel>())
			{
				category.ClickAction -= ShowWindow;
			}
		}

		private void ShowWindow(WindowType type)
		{
			// Forwards the category's window type unchanged to whatever handles window requests.
			WindowRequestSignal.Dispatch(type);
		}

		#region INotifyPropertyChanged implementation
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		public virtual void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}
    	#endregion
	}
}
