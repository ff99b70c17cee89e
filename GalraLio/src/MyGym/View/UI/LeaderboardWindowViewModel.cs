/*
 * Drives a paged leaderboard window. Button actions call Load, which marks loading and asks
 * Leaderboards for a page starting at a given place, either friends-only or global. The reply
 * comes back through LeaderboardUpdatedSignal into UpdateLeaderboard, which rebuilds the record
 * view models and paging state. Start subscribes to that signal once, and Load calls Start first
 * if it has not run, so an early request still gets its reply. Computed properties have no
 * setters, so the setters of the values they read raise their change notifications.
 */
using System.ComponentModel;
using System.Linq;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Leaderboards;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
	/// <summary>
	/// This class unites network data and UnityWeld view model.
	/// It handles all the requests to the backend and converts the network data (LeaderboardRecord) into a form
	/// that the LeaderboardWindowPresenter can bind to.
	/// </summary>
	[Binding]
	public class LeaderboardWindowViewModel : Windows.General.WindowViewModel, INotifyPropertyChanged
	{
		/// <summary>
		/// Page size used by the place arithmetic; with FirstPlace 21 the previous batch is places
		/// 1 to 20 and the next is 41 to 60.
		/// </summary>
		private const int RecordsToShow = 20;

		// Useful stuff
		[Inject] public Leaderboards Leaderboards { get; set; }

		[Inject]
		public SwitchToAnotherGym SwitchToAnotherGymSignal { get; set; }

		[Inject]
		public LeaderboardUpdatedSignal LeaderboardUpdatedSignal { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        // Controls

        [Binding]
        public bool ErrorHappened
        {
            get { return errorHappened; }
            set
            {
                if (errorHappened == value) return;
                errorHappened = value;
                OnPropertyChanged("ErrorHappened");
            }
        }

        [Binding]
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if(isLoading == value) return;
                isLoading = value;
                // MaySwitchToFriends and MaySwitchToGlobal read IsLoading, so bound buttons are
                // told to re-evaluate whenever it changes.
                OnPropertyChanged("MaySwitchToFriends");
                OnPropertyChanged("MaySwitchToGlobal");
                OnPropertyChanged("IsLoading");
            }
        }

        [Binding]
        public bool IsNotConnectedToSocialNetwork
        {
            get { return isNotConnectedToSocialNetwork; }
            set
            {
                if (isNotConnectedToSocialNetwork == value) return;
                isNotConnectedToSocialNetwork = value;
                OnPropertyChanged("IsNotConnectedToSocialNetwork");
            }
        }

        [Binding]
        public bool IsFriendsOnly
        {
            get { return isFriendsOnly; }
            set
            {
                if(isFriendsOnly == value) return;
                isFriendsOnly = value;
                OnPropertyChanged("MaySwitchToFriends");
                OnPropertyChanged("MaySwitchToGlobal");
                OnPropertyChanged("IsFriendsOnly");
            }
        }

        [Binding]
        public int FirstPlace
        {
            get { return firstPlace; }
            set
            {
                if (firstPlace == value) return;
                firstPlace = value;
                // Every place-derived property reads FirstPlace, so each is notified here along
                // with FirstPlace itself.
                OnPropertyChanged("HasMoreRecordsUp");
                OnPropertyChanged("PreviousBatchFirstPlace");
                OnPropertyChanged("PreviousBatchLastPlace");
                OnPropertyChanged("NextBatchFirstPlace");
                OnPropertyChanged("NextBatchLastPlace");
                OnPropertyChanged("FirstPlace");
            }
        }

        [Binding]
        public bool HasMoreRecordsDown
        {
            get { return hasMoreRecordsDown; }
            set
            {
                if (hasMoreRecordsDown == value) return;
                hasMoreRecordsDown = value;
                OnPropertyChanged("HasMoreRecordsDown");
            }
        }

        // Computed

        [Binding]
        public bool HasMoreRecordsUp
        {
            // True whenever the shown page does not start at place 1.
            get { return FirstPlace > 1; }
        }

        [Binding]
        public bool MaySwitchToFriends
        {
            get { return !IsLoading && !IsFriendsOnly; }
        }

        [Binding]
        public bool MaySwitchToGlobal
        {
            get { return !IsLoading && IsFriendsOnly; }
        }

        [Binding]
        public LeaderboardRecordViewModel MyRecord
        {
            get { return myRecord; }
            set
            {
                if (Equals(myRecord, value)) return;
                myRecord = value;
                OnPropertyChanged("MyRecord");
            }
        }

        [Binding]
        public ObservableList<LeaderboardRecordViewModel> AllRecords
        {
            get { return allRecords; }
            set
            {
                if (Equals(allRecords, value)) return;
                allRecords = value;
                OnPropertyChanged("AllRecords");
            }
        }

        [Binding]
        public int PreviousBatchFirstPlace
        {
            get { return FirstPlace - RecordsToShow; }
        }

        [Binding]
        public int PreviousBatchLastPlace
        {
            get { return FirstPlace - 1; }
        }

        [Binding]
        public int NextBatchFirstPlace
        {
            get { return FirstPlace + RecordsToShow; }
        }

        [Binding]
        public int NextBatchLastPlace
        {
            // Last place of the page after the current one; FirstPlace 1 gives 40, covering places
            // 21 to 40.
            get { return FirstPlace + RecordsToShow + RecordsToShow - 1; }
        }

        [Binding]
	    public float ScrollPosition
	    {
	        get { return scrollPosition; }
	        set
	        {
	            if (scrollPosition == value) return;
	            scrollPosition = value;
                OnPropertyChanged("ScrollPosition");
	        }
	    }

	    // Button actions

        [Binding]
        public void LoadNext20()
        {
            // ScrollPosition is set right after the request, before any reply, and even when Load
            // returns early because a load is already running.
            if (!HasMoreRecordsDown) return;
            Load(NextBatchFirstPlace, IsFriendsOnly);
            ScrollPosition = 0;
        }

		[Binding]
        public void LoadPrev20()
        {
            if (!HasMoreRecordsUp) return;
            Load(PreviousBatchFirstPlace, IsFriendsOnly);
            ScrollPosition = 1;
		}

        [Binding]
        public void ReloadThis()
        {
            // Reuses the centring choice of the last request, so a reload of a page centred on the
            // player stays centred.
            Load(FirstPlace, IsFriendsOnly, centerAfterLoad);
        }

		[Binding]
		public void SwitchToFriends()
		{
			Load(1, true);
		}

        [Binding]
        public void SwitchToEveryone()
        {
            Load(1, false);
        }

        [Binding]
        public void LoadTopOfSelected()
        {
            Load(1, IsFriendsOnly);
        }

        [Binding]
        public void LoadAroundPlayer()
        {
            // Asks for a page that starts ten places above the player's own place, but no higher
            // than place 1, then centres the list once it loads.
            Load(Mathf.Max(1, MyRecord.PlayerPlace - 10), IsFriendsOnly, true);
        }

        // Implementation

        private void UpdateLeaderboard(LeaderboardData data)
        {
            // Cleared first, so error and not-connected replies also unblock the next Load.
            IsLoading = false;
            // A null reply counts as an error; the previously shown records stay in place.
            if (data == null)
            {
                ErrorHappened = true;
                return;
            }
            ErrorHappened = false;
            Debug.Log(string.Format("connected to fb: {0}", data.notConnectedToLeaderboard));
            // When not connected, returns before replacing records, so the old list and paging
            // values remain.
            if (data.notConnectedToLeaderboard)
            {
                IsNotConnectedToSocialNetwork = true;
                return;
            }
            IsNotConnectedToSocialNetwork = false;

            // A row is marked as the local player when its profileId matches data.myRecord's, so
            // data.myRecord must not be null here.
            AllRecords = new ObservableList<LeaderboardRecordViewModel>(
                data.records.Select(rec => LeaderboardRecordViewModel.FromRecord(rec, rec.profileId == data.myRecord.profileId)));
            MyRecord = LeaderboardRecordViewModel.FromRecord(data.myRecord, true);

            FirstPlace = data.firstIndex;
            HasMoreRecordsDown = data.hasMoreRecords;
            Debug.Log(string.Format("Has moew records down: {0}", data.hasMoreRecords));
            IsFriendsOnly = data.isFriendsOnly;

            // Uses the flag stored by the Load call that issued the request.
            if (centerAfterLoad) ScrollPosition = 0.5f;

            // Only the freshly built row models get the handler; rows from earlier pages are
            // replaced in AllRecords.
            foreach (var record in AllRecords)
            {
                record.SwitchRequested += OnGymSwitchRequested;
            }
        }

        private void OnGymSwitchRequested(LeaderboardRecord record)
        {
            // Wraps the chosen record in a Player and dispatches the switch signal.
            SwitchToAnotherGymSignal.Dispatch(new Player(record));
        }

        /// <summary>
        /// Guards against subscribing to LeaderboardUpdatedSignal twice, since Start can be reached
        /// both from Load and from the engine.
        /// </summary>
        bool awaken = false;

        private void Load(int firstPlace, bool friendsOnly, bool centerAfterLoad = false)
        {
            // A button action can run before Start, and without the subscription the reply would
            // be lost and IsLoading would stay true.
            if (!awaken)
            {
                Start();
            }

            // Only one request at a time; a later call is dropped rather than queued.
            if (IsLoading) return;
            IsLoading = true;
            // Hides any not-connected message while the new request is pending.
            IsNotConnectedToSocialNetwork = false;
            Leaderboards.RequestLeaderboard(firstPlace, friendsOnly);

            this.centerAfterLoad = centerAfterLoad;
        }

        protected override void Start()
        {
            // Returns on the second call, which happens when Load has already called Start.
            if (awaken) return;
            awaken = true;

            base.Start();

            LeaderboardUpdatedSignal.AddListener(UpdateLeaderboard);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The ?. skips removal when the injected signal property is null.
            LeaderboardUpdatedSignal?.RemoveListener(UpdateLeaderboard);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Same local copy of the delegate as in the record model, for the same reason.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool isLoading;
        /// <summary>
        /// Non-null defaults keep bindings valid before the first reply; LoadAroundPlayer then sees
        /// place 0 and requests Max(1, -10) = 1.
        /// </summary>
        private LeaderboardRecordViewModel myRecord = new LeaderboardRecordViewModel();
        private ObservableList<LeaderboardRecordViewModel> allRecords = new ObservableList<LeaderboardRecordViewModel>();
        private bool isNotConnectedToSocialNetwork;
        private bool errorHappened;
        private bool isFriendsOnly;
        private int firstPlace;
        private bool hasMoreRecordsDown;
        private float scrollPosition;
        private bool centerAfterLoad;
	}
}
