/*
 * View model for the window shown during an in-app purchase. WaitForTransactionEnd subscribes to
 * the success and failure signals. On success, the window fills its icon, currency price and
 * resource list from the purchased item, records the item's delayed reward ids and starts the
 * animation. On failure, it marks itself closable and calls ReadyToClose. When the object is
 * destroyed, each recorded reward id is passed to the rewarder. The listeners are removed only if
 * they were added.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
	[Binding]
	public sealed class InAppSuccessfulWindowViewModel : WindowViewModel
	{
		[Inject]
		public InAppTransactionSuccessful InAppTransactionSuccessful
		{
			get => _inAppTransactionSuccessful;
			set
			{
				if (Equals(_inAppTransactionSuccessful, value)) return;
				_inAppTransactionSuccessful = value;
				OnPropertyChanged(nameof(InAppTransactionSuccessful));
			}
		}

		[Inject]
		public InAppTransactionFailed InAppTransactionFailed
		{
			get => _inAppTransactionFailed;
			set
			{
				if (Equals(_inAppTransactionFailed, value)) return;
				_inAppTransactionFailed = value;
				OnPropertyChanged(nameof(InAppTransactionFailed));
			}
		}

		[Inject]
		public IRewarder Rewarder
		{
			private get => _rewarder;
			set
			{
				if (Equals(_rewarder, value)) return;
				_rewarder = value;
				OnPropertyChanged(nameof(Rewarder));
			}
		}

		[Binding]
		public Sprite Icon
		{
			get => _icon;
			private set
			{
				if (Equals(_icon, value)) return;
				_icon = value;
				OnPropertyChanged(nameof(Icon));
			}
		}

		[Binding]
		public ItemPriceViewModel Currencies
		{
			get => _currencies;
			private set
			{
				if (Equals(_currencies, value)) return;
				_currencies = value;
				OnPropertyChanged(nameof(Currencies));
			}
		}

		[Binding]
		public bool IsTransactionCompleted
		{
			get => _isTransactionCompleted;
			private set
			{
				if (_isTransactionCompleted == value) return;
				_isTransactionCompleted = value;
				OnPropertyChanged(nameof(IsTransactionCompleted));
			}
		}

		[Binding]
		public InAppSuccessfulWindowAnimationView AnimationView
		{
			get => _animationView;
			set
			{
				if (Equals(_animationView, value)) return;
				_animationView = value;
				OnPropertyChanged(nameof(AnimationView));
			}
		}

		[Binding]
		public ObservableList<ResourceItemViewModel> ItemViewModels
		{
			get => _itemViewModels;
			private set
			{
				if (Equals(_itemViewModels, value)) return;
				_itemViewModels = value;
				OnPropertyChanged(nameof(ItemViewModels));
			}
		}

		[Binding]
		public bool HasCurrencies
		{
			get => _hasCurrencies;
			set
			{
				if (_hasCurrencies == value) return;
				_hasCurrencies = value;
				OnPropertyChanged(nameof(HasCurrencies));
			}
		}

		public bool CanCloseWindow
		{
			get => _canCloseWindow;
			private set
			{
				if (_canCloseWindow == value) return;
				_canCloseWindow = value;
				OnPropertyChanged(nameof(CanCloseWindow));
			}
		}

		private InAppTransactionSuccessful _inAppTransactionSuccessful;
		private InAppTransactionFailed _inAppTransactionFailed;
		private IRewarder _rewarder;
		/// <summary>
		/// Set only by WaitForTransactionEnd, so OnDestroy removes listeners only when they were
		/// added.
		/// </summary>
		private bool _isSubscribed;
		private bool _hasCurrencies;
		private bool _isTransactionCompleted;
		private bool _canCloseWindow;
		/// <summary>
		/// Stays null until a purchase succeeds, so OnDestroy hands out no rewards after a failed
		/// purchase or one that never ended.
		/// </summary>
		private List<string> _saveRewardIds;
		private Sprite _icon;
		/// <summary>
		/// Starts from the default price so bindings have a value before any purchase fills it.
		/// </summary>
		private ItemPriceViewModel _currencies = ItemPriceViewModel.Default;
		private InAppSuccessfulWindowAnimationView _animationView;
		private ObservableList<ResourceItemViewModel> _itemViewModels = new ObservableList<ResourceItemViewModel>();

		/// <summary>
		/// Resets to the generic exercise icon and the pending state until OnTransactionComplete
		/// replaces them.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			Icon = Icons.General.AnyExercise;
			IsTransactionCompleted = false;
		}

		protected override void OnDestroy()
		{
			if (_saveRewardIds!=null)
			{
				foreach (var id in _saveRewardIds)
				{
					// Each saved reward is attempted once, with a flag that is true when the
					// window was destroyed without being closed.
					Rewarder.TryGiveDelayReward(id, !IsClosed);
				}
			}
			if (!_isSubscribed) return;

			InAppTransactionSuccessful.RemoveListener(OnTransactionComplete);
			InAppTransactionFailed.RemoveListener(OnTransactionFailed);
		}

		/// <summary>
		/// Runs once per success signal while subscribed; a repeated signal would append the same
		/// resources to ItemViewModels again.
		/// </summary>
		public void OnTransactionComplete(InAppItem item)
		{
			Icon = item.Icon;
			IsTransactionCompleted = true;
			CanCloseWindow = true;
			// Copies the ids into a new list so OnDestroy iterates a list held only by this
			// window.
			_saveRewardIds = new List<string>(item.SaveRewards());
			// Currencies and HasCurrencies change only when the item has at least one currency, so
			// a resource-only purchase keeps the default price hidden.
			if (item.Currencies != null && item.Currencies.Count > 0)
			{
				Currencies = new ItemPriceViewModel(item.Currencies);
				HasCurrencies = true;
			}

			if (item.Resources != null)
			{
				foreach (var pair in item.Resources)
				{
					ItemViewModels.Add(new ResourceItemViewModel(pair.Key, pair.Value));
				}
			}
			// AnimationView must be assigned by the time a purchase succeeds, or this call throws.
			AnimationView.StartAnimation();
		}

		/// <summary>
		/// Must be called before the purchase result is signalled, or this window never learns the
		/// outcome.
		/// </summary>
		public void WaitForTransactionEnd()
		{
			_isSubscribed = true;
			InAppTransactionSuccessful.AddListener(OnTransactionComplete);
			InAppTransactionFailed.AddListener(OnTransactionFailed);
		}

		/// <summary>
		/// On failure nothing is recorded for OnDestroy, and the window asks to close at once.
		/// </summary>
		private void OnTransactionFailed(InAppItem inAppItem)
		{
			CanCloseWindow = true;
			ReadyToClose();
		}

		public void CloseWindow()
		{
			ReadyToClose();
		}
	}
}
