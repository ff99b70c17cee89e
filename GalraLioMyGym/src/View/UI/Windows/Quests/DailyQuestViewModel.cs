using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
	/// <summary>
	/// Panel view model for one general daily quest; State drives which face of the flipping panel
	/// is bound.
	/// </summary>
	[Binding]
	public class DailyQuestViewModel : IDailyQuestPanelViewModel, INotifyPropertyChanged
	{
		[Binding]
		public event Action<Action> Flip = a => { };

		[Binding]
		public event Action<string> HintErrorOccured = a => { };

		
		
		[Binding]
		public float ProgressValue => (float) Quest.IterationsDone / Quest.IterationsGoal;

		[Binding]
		public string ProgressString => $"{Quest.IterationsDone}/{Quest.IterationsGoal}";
		
		[Binding]
		public string Title => Quest.Title;

		[Binding]
		public Sprite Icon => Quest.Icon;
		
		[Binding]
		public Sprite SecondaryIcon => Quest.SecondaryIcon;
		
		[Binding]
		public bool HasIcon => Quest.Icon != null;
		
		[Binding]
		public bool HasSecondaryIcon => Quest.SecondaryIcon != null;

		[Binding]
		public bool HasPreview => Quest.Preview != null;
		
		[Binding]
		public GameObject Preview => Quest.Preview;
		
		[Binding]
		public bool HasPreiewPrefab => Preview != null;

		[Binding]
		public string Cooldown => Quest.Timer?.TimeSpan.ToShortTimeString() ?? "";

		[Binding]
		public bool SkipAvailable => Quest.SkipMode == Logic.Common.SkipLogic.SkipMode.CostOrFree
		                             && Quest.SkipCost != null
		                             && Quest.SkipCost.FitBucks().Amount > 0;
		
		[Binding]
		public bool DeleteAvailable => false;

		/// <summary>
		/// Falls back to 1 when there is no skip cost.
		/// </summary>
		[Binding]
		public int SkipCost => Quest.SkipCost?.FitBucks().Amount ?? 1;

		
		
		[Binding]
		public ObservableList<QuestRewardViewModel> Rewards
		{
			get { return rewards; }
			set
			{
				if (Equals(rewards, value))
				{
					return;
				}

				rewards = value;
				OnPropertyChanged();
			}
		}

		[Binding]
		public bool IsInProgress => State == DailyQuestState.InProgress;

		[Binding]
		public bool IsNew => State == DailyQuestState.New;

		[Binding]
		public bool IsReadyToClaim => State == DailyQuestState.ReadyToClaim;

		[Binding]
		public bool IsInCooldown => State == DailyQuestState.Cooldown;

		
		
		private ObservableList<QuestRewardViewModel> rewards =
			new ObservableList<QuestRewardViewModel>();

		private Logic.Quests.DailyQuest.DailyQuest quest;

		private DailyQuestState state;

		private Logic.Quests.DailyQuest.DailyQuest Quest
		{
			get { return quest; }

			set
			{
				if (Equals(quest, value))
				{
					return;
				}

				quest = value;
				OnPropertyChanged(nameof(ProgressValue));
				OnPropertyChanged(nameof(ProgressString));
				OnPropertyChanged(nameof(Title));
				OnPropertyChanged(nameof(Icon));
				OnPropertyChanged(nameof(SecondaryIcon));
				OnPropertyChanged(nameof(HasIcon));
				OnPropertyChanged(nameof(HasSecondaryIcon));
				OnPropertyChanged(nameof(HasPreview));
				OnPropertyChanged(nameof(Preview));
				OnPropertyChanged(nameof(HasPreiewPrefab));
				OnPropertyChanged(nameof(Cooldown));
				OnPropertyChanged(nameof(SkipAvailable));
				OnPropertyChanged(nameof(SkipCost));
				OnPropertyChanged();
			}
		}

		private DailyQuestState State
		{
			get { return state; }
			set
			{
				if (state == value)
				{
					return;
				}

				state = value;
				OnPropertyChanged(nameof(DeleteAvailable));
				OnPropertyChanged(nameof(IsInProgress));
				OnPropertyChanged(nameof(IsNew));
				OnPropertyChanged(nameof(IsReadyToClaim));
				OnPropertyChanged(nameof(IsInCooldown));
				OnPropertyChanged();
			}
		}

		public DailyQuestViewModel(Logic.Quests.DailyQuest.DailyQuest quest)
		{
			Quest = quest;
			AddRewards(Quest.Reward);
			UpdateState();
		}

		private void UpdateState()
		{
			// Order sets priority: an unclaimed completed quest is ReadyToClaim even if it is also
			// new or has a timer.
			if (Quest.Completed && !Quest.Claimed)
			{
				State = DailyQuestState.ReadyToClaim;
			}
			else
			if (Quest.IsNew)
			{
				State = DailyQuestState.New;
			}
			else
			if (Quest.Timer != null && (Quest.IsDeleted || Quest.Claimed))
			{
				State = DailyQuestState.Cooldown;
			}
			else
			{
				// Leaving cooldown means a fresh quest, so its rewards are rebuilt before showing
				// it in progress.
				if (State.Equals(DailyQuestState.Cooldown))
				{
					AddRewards(Quest.Reward);
				}

				State = DailyQuestState.InProgress;
			}
		}

		private void AddRewards(QuestRewards rewards)
		{
			var list = new System.Collections.Generic.List<QuestRewardViewModel>();
			
			// Rewards list currencies first, sorted by type descending, then experience, then
			// resources.
			foreach (var rewardItem in rewards.RewardItems
				.OfType<CurrencyQuestRewardItem>()
				.OrderByDescending(item => item.BaseReward.Type))
			{
				list.Add(new CurrencyRewardViewModel(rewardItem));
			}

			if (rewards.experience != null)
			{
				list.Add(new ExpRewardViewModel(rewards.experience));
			}

			foreach (var rewardItem in rewards.RewardItems.OfType<ResourceQuestRewardItem>())
			{
				list.Add(new ResourceRewardViewModel(rewardItem));
			}

			foreach (var reward in list)
			{
				// Plain amount format for every reward in this window.
				reward.NoBonusFormatString = "{0}";
			}
			
			// Clear plus AddRange replaces the rewards in place, keeping the same bound list.
			Rewards.Clear();
			Rewards.AddRange(list);
		}

		[Binding]
		public void OnTap()
		{
			switch (State)
			{
				case DailyQuestState.New:
					// The quest is marked seen only at the flip midpoint, so the front still shows
					// New while turning.
					Flip(() =>
					     {
						     Quest.WasSeen();
						     UpdateState();
					     });
					break;
				case DailyQuestState.ReadyToClaim:
					Quest.WasSeen();
					// Claim happens before the flip; the callback then reads the claimed state,
					// Cooldown when a timer exists.
					Quest.Claim();
					Flip(UpdateState);
					break;
				case DailyQuestState.InProgress:
					var hintResult = Quest.PerformHint();
					if (!hintResult.HintPerformed)
					{
						HintErrorOccured(Loc.Get(hintResult.ErrorLocId));
					}
					break;
			}
		}

		[Binding]
		public async void TrySkip()
		{
			if (State == DailyQuestState.Cooldown && SkipAvailable)
			{
				// Null is passed as the argument; WasSeen runs only after the skip completes.
				await Quest.TrySkipAsync(null);
				Quest.WasSeen();
			}
		}

		[Binding]
		public void TryDelete()
		{
			if (!DeleteAvailable)
			{
				return;
			}
			
			Quest.TryDelete();
			Flip(UpdateState);
		}

		public void OnDailyQuestReplaced(Logic.Quests.DailyQuest.DailyQuest oldOne, Logic.Quests.DailyQuest.DailyQuest newOne)
		{
			// Every panel receives each replacement; only the one holding oldOne swaps and flips.
			if (Quest == oldOne)
			{
				Quest = newOne;
				Flip(UpdateState);
			}
		}

		/// <summary>The panel of a quest done while it is shown reads the quest's state again.</summary>
		public void OnDailyQuestCompleted(Logic.Quests.DailyQuest.DailyQuest completed)
		{
			if (Quest == completed)
			{
				UpdateState();
			}
		}

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
