/*
 * Defines the friends window, its options and the view model behind it. The window copies its
 * options' category and scroll lock onto the view model. The view model keeps one FriendViewModel
 * per player in AllFriends and reconciles it with each list that the friends-updated signal
 * delivers, always with a premade character added at the front. Three tab categories are built
 * with a reference to the view model. The current one supplies Title, StatusLine and CurrentTab,
 * and RefreshVisibleItems syncs VisibleItems to a filtered list. Enabling the window or the
 * network sets loading and requests friends again; disabling the network keeps only IsLina players
 * and switches to the friends tab.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HedgehogTeam.EasyTouch;
using JetBrains.Annotations;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.UI.Windows.Friends.Categories;
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Social.Networks;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityWeld.Binding;
using WindowType = GalraLio.MyGym.View.UI.WindowType;

namespace GalraLio.MyGym.View.UI.Windows.Friends
{
	public class FriendView : MonoBehaviour
	{
	}

	public class FriendsWindow : Window<FriendsWindowViewModel, FriendWindowOptions>
	{
		public override WindowType Type => new FriendsList();

		protected override FriendWindowOptions DefaultOptions => new FriendWindowOptions { Category = FriendsTabType.Friends };

		/// <summary>
		/// The category's enum value becomes the tab index, and the CurrentTab setter then looks up
		/// the category of that type.
		/// </summary>
		protected override void ParseOptions(FriendWindowOptions opts)
		{
			Debug.Log($"Parsing optins...{opts.Category}");
			ViewModel.CurrentTab = (int) opts.Category;
			ViewModel.ScrollInitialLock = opts.LockScroll;
		}
	}

	public class FriendWindowOptions : IWindowOptions
	{
		public bool LockScroll { get; set; }
		public FriendsTabType Category { get; set; }
	}

	[Binding]
	public class FriendsWindowViewModel : WindowViewModel
	{
		/// <summary>
		/// A player built from this descriptor is inserted at index 0 on every friends update.
		/// </summary>
		[SerializeField, EditorAssigned] protected PlayerDescriptor premadeCharacter;
		
		[Inject]
		public Game Game { get; set; }

		[Inject]
		public IUserLegal UserLegal { get; set; }
		
		[Inject]
		public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
		
		[Inject]
		public IFriendsManager FriendsManager { get; set; }
		
		[Inject]
		public ISocialManager SocialManager { get; set; }
		
		[Inject]
		public SocialFriendsUpdated SocialFriendsUpdated { get; set; }

		[Inject]
		public IInjectionBinder Binder { get; set; }
		
		[Inject]
		public Constraints Constraints { get; set; }
		
        [Inject] public DataTables DataTables { get; set; }
		
		/// <summary>
		/// Like the other bound flags below, the setter raises a change notice only when the value
		/// actually changes.
		/// </summary>
		[Binding]
		public bool IsLoading 
		{ 
			get => isLoading;
			set
			{
				if (isLoading == value) return;
				isLoading = value;
				OnPropertyChanged(nameof(IsLoading));
			} 
		}
		
		/// <summary>
		/// Read from the balance data on every get; no change notice is raised for it.
		/// </summary>
		[Binding]
		public int ConnectPrize =>  DataTables.balanceData.Social.facebookConnectReward;
		
		[Binding]
		public string Title => CurrentCategory.Title;
		
		[Binding]
		public string StatusLine => CurrentCategory.StatusLine;
		
		[Binding]
		public bool IsFacebookConnected 
		{ 
			get => isFacebookConnected;
			set
			{
				if (isFacebookConnected == value) return;
				isFacebookConnected = value;
				OnPropertyChanged(nameof(IsFacebookConnected));
			} 
		}
		
		[Binding]
		public bool NoMoreFriendSuggestions 
		{ 
			get => noMoreFriendSuggestions;
			set
			{
				if (noMoreFriendSuggestions == value) return;
				noMoreFriendSuggestions = value;
				OnPropertyChanged(nameof(NoMoreFriendSuggestions));
			} 
		}
		
		[Binding]
		public bool CanInviteFriends
		{ 
			get => canInviteFriends;
			set
			{
				if (canInviteFriends == value) return;
				canInviteFriends = value;
				OnPropertyChanged(nameof(CanInviteFriends));
			} 
		}
		
		[Binding]
		public bool NoFollowersYet 
		{ 
			get => noFollowersYet;
			set
			{
				if (noFollowersYet == value) return;
				noFollowersYet = value;
				OnPropertyChanged(nameof(NoFollowersYet));
			} 
		}
		
		[Binding]
		public bool ScrollInitialLock
		{
			get => scrollInitialLock;
			set
			{
				if (scrollInitialLock == value) return;
				scrollInitialLock = value;
				OnPropertyChanged(nameof(ScrollInitialLock));
			}
		}

		[Binding]
		public int CurrentTab
		{
			// The getter is derived from the current category's type; the setter compares against
			// it, switches category and prepares the new one.
			get => (int) CurrentCategory.Type;
			set
			{
				if (CurrentTab == value) return;
				CurrentCategory = CategoryByType((FriendsTabType) value);
				CurrentCategory.PrepareWindow();
				OnPropertyChanged(nameof(CurrentTab));
			}
		}
		
		

		/// <summary>
		/// Changing the category notifies Title, StatusLine and CurrentTab as well, because all
		/// three are derived from it.
		/// </summary>
		private FriendsTabCategory CurrentCategory
		{
			get => currentCategory;
			set
			{
				if (Equals(currentCategory, value)) return;
				currentCategory = value;
				OnPropertyChanged(nameof(Title));	
				OnPropertyChanged(nameof(StatusLine));	
				OnPropertyChanged(nameof(CurrentTab));	
				OnPropertyChanged(nameof(CurrentCategory));	
			}
		}

		/// <summary>
		/// First throws when no category has this type, and Categories is null until Awake has run.
		/// </summary>
		private FriendsTabCategory CategoryByType(FriendsTabType type) => Categories.First(category => category.Type == type);
		
		[Binding]
		public ObservableList<FriendViewModel> VisibleItems { get; } = new ObservableList<FriendViewModel>();

		


		public List<FriendViewModel> AllFriends
		{
			get => allFriends;
			private set
			{
				if (Equals(allFriends, value)) return;
				allFriends = value;
				OnPropertyChanged(nameof(AllFriends));	
			}
		}
		
		private List<FriendsTabCategory> Categories;


		protected override void Awake()
		{
			base.Awake();
			Categories = new List<FriendsTabCategory>
			{
				new FriendsCategory(this),
				new FollowersCategory(this),
				new FindFriendsCategory(this)
			};
			
			// The empty update right after subscribing gives AllFriends the premade character and
			// prepares the current category before any server data arrives.
			SocialFriendsUpdated.AddListener(OnFriendsUpdated);
			Reset();
			OnFriendsUpdated(new List<Player>());
		}

		private void Reset()
		{
			VisibleItems.Clear();
		}
		
		protected override void OnEnable()
		{
			base.OnEnable();
			IsLoading = true;
			// Only requests friends; OnFriendsUpdated handles the signal that delivers player
			// lists.
			FriendsManager.FriendsRequested();
		}

		private void OnFriendsUpdated(List<Player> players)
		{
			// This inserts into the caller's list. The premade player is added again on each
			// update, but SyncAllFriends matches by NetworkId, so its existing view model is kept.
			players.Insert(0, new Player(premadeCharacter));
			SyncAllFriends(players);
			CurrentCategory.PrepareWindow();
			// Needs the state to be exactly LoggedIn, so other states such as LoggedInAndSynced
			// leave invites off.
			CanInviteFriends = SocialManager.IsInitialized && SocialManager.Get<FacebookNetwork>().State ==
				SocialNetworkState.LoggedIn;
		}
		
		private void SyncAllFriends(List<Player> players)
		{
			// First pass works on a copy so it can remove while iterating, dropping players who
			// are gone or whose Type changed. Example: models A,B with incoming A,C removes B,
			// adds C and keeps A. A player whose Type changed is removed here and re-added fresh
			// in the second pass.
			foreach (FriendViewModel viewModel in AllFriends.ToList())
			{
				Player player = players.FirstOrDefault(p => p.NetworkId == viewModel.Player.NetworkId);
				if (player == null || player.Type != viewModel.Player.Type)
				{
					AllFriends.Remove(viewModel);
					viewModel.UnfollowRequested -= Unfollow;
				}
			}

			foreach (Player player in players)
			{
				if (AllFriends.All(model => model.Player.NetworkId != player.NetworkId))
				{
					var viewModel = new FriendViewModel();
					// Injected before Setup, so the injected properties are already set when Setup
					// runs.
					Binder.injector.Inject(viewModel);
					viewModel.Setup(player);
					viewModel.UnfollowRequested += Unfollow;
				 	AllFriends.Add(viewModel);	
				}
			}
		}

		public void RefreshVisibleItems(List<FriendViewModel> filtered)
		{
			// The snapshot is taken before removals, and the add pass checks against it. Example:
			// visible A,B with filtered B,C marks A disposed and removes it, adds C with Disposed
			// cleared and leaves B untouched.
			List<FriendViewModel> visibleItems = VisibleItems.ToList();
			foreach (FriendViewModel viewModel in visibleItems)
			{
                if (!filtered.Any(p => p.Player.NetworkId == viewModel.Player.NetworkId))
                {
                    viewModel.Disposed = true;
                    VisibleItems.Remove(viewModel);
                }
			}

			foreach (FriendViewModel player in filtered)
			{
				if (visibleItems.All(model => model.Player.NetworkId != player.Player.NetworkId))
				{
					player.Disposed = false;
					VisibleItems.Add(player);	
				}
			}
		}
		

		private void Unfollow(FriendViewModel friend)
		{
			IsLoading = true;
			// The friend disappears from the list before the user answers; both confirm and cancel
			// reopen the friends window on the followers tab.
			VisibleItems.Remove(friend);
			
			var confirmWnd = GameObject.FindObjectOfType<GUIRoot>().confirmWnd;
			confirmWnd.OnCustom(Loc.Get("idUnfollowConfirmHeader"), Loc.Get("idUnfollowConfirmQuestion"), null, true);
			confirmWnd.OnConfirm = async () =>
			{
				// The unfollow task starts before the window request is dispatched and is awaited
				// only after it.
				Task task = FriendsManager.Unfollow(friend.Player);
				WindowWithOptionsRequest.Dispatch(new FriendsList(), new FriendWindowOptions{ Category = FriendsTabType.Followers });
				await task;
			};

			confirmWnd.OnCancel = () =>
			{
				WindowWithOptionsRequest.Dispatch(new FriendsList(), new FriendWindowOptions{ Category = FriendsTabType.Followers });
			};
		}

		[Binding]
		public async void TryConnectFacebook()
		{
			IsLoading = true;
			SocialNetwork fb = SocialManager.Get<FacebookNetwork>();
			await fb.LoginAndSync(UserLegal);
			// Loading is cleared and the connected flag set only when login ends in
			// LoggedInAndSynced; any other outcome leaves both unchanged.
			if (fb.State == SocialNetworkState.LoggedInAndSynced)
			{
				IsLoading = false;
				IsFacebookConnected = true;
			}
		}
		
		[Binding]
		public void Invite()
		{
		}



		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The null-conditional skips removal when the signal was never injected.
			SocialFriendsUpdated?.RemoveListener(OnFriendsUpdated);
		}

		protected override void OnNetworkDisabled()
		{
			// Assigning a new filtered list goes through the AllFriends setter and raises its
			// change notice.
			AllFriends = AllFriends.Where(model => model.Player.IsLina).ToList();
			CurrentCategory = CategoryByType(FriendsTabType.Friends);
			CurrentCategory.PrepareWindow();
		}

		protected override void OnNetworkEnabled()
		{
			// Same request path as OnEnable, so friends reload when the network returns.
			IsLoading = true;
			FriendsManager.FriendsRequested();
	    }
		

		private bool isLoading;
		private bool isFacebookConnected;
		private bool noMoreFriendSuggestions;
		private bool canInviteFriends;
		private bool noFollowersYet;
		/// <summary>
		/// Scrolling starts locked unless options set LockScroll otherwise.
		/// </summary>
		private bool scrollInitialLock = true;
		private List<FriendViewModel> allFriends = new List<FriendViewModel>();
		/// <summary>
		/// NullCategory gives Title, StatusLine and CurrentTab an object to read from before any
		/// real category is chosen.
		/// </summary>
		private FriendsTabCategory currentCategory = new NullCategory();
		private bool lockAfterLoad;
	}

}
