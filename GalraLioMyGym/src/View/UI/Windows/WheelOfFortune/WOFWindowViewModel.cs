/*
 * Drives the wheel window by mapping the injected wheel logic onto bindable texts, flags and item
 * view models. Awake refreshes the view, finds the child SpinWheel, subscribes to the
 * spin-finished signal and builds the items. Spin starts the wheel animation; its finish signal
 * reaches OnItemSelected, which shows the prize, grants the reward, reshuffles and rebuilds the
 * items and clears IsSpinning. UpdateView, run from LateUpdate every frame, picks a Mode from the
 * logic state, and the mode setter raises changes for every computed property that reads it.
 */
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.Rewards;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.WheelOfFortune;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.WheelOfFortune
{
    [Binding]
    public class WOFWindowViewModel : WindowViewModel
    {

        //map UI with logic
        private LogicTutorial logicTutorial;
        private IVisualRewarder visualRewarder;
        private LogicWheelOfFortune logicWheelOfFortune;
        private WheelOfFortuneSpinFinished wheelOfFortuneSpinFinished;

        //view model
        private WOFItemViewModel prizeModel;
        /// <summary>
        /// Rebuilt as a whole new list after every spin; item indices match logic.Items indices.
        /// </summary>
        private ObservableList<WOFItemViewModel> wofItems;
        private string remainingSpinsText;
        private string timerText;
        private string descriptionText;

        private bool showPrizePanel = false; //show animation of getting a prize
        private bool isReady = false; //can spin and is not spinning now
        private bool isSpinning = false;
        private Mode currentMode = Mode.NoAd;
        /// <summary>
        /// Child SpinWheel found in Awake; it animates the spin and dispatches the finished signal.
        /// </summary>
        private View.WheelOfFortune.SpinWheel spinWheel;

        #region Binding fields
        [Inject]
        public LogicTutorial LogicTutorial
        {
            get { return logicTutorial; }
            set
            {
                if (Equals(logicTutorial, value))
                {
                    return;
                }
                logicTutorial = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        public IVisualRewarder VisualRewarder
        {
            get { return visualRewarder; }
            set
            {
                if (Equals(visualRewarder, value))
                {
                    return;
                }
                visualRewarder = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        public LogicWheelOfFortune logic
        {
            get { return logicWheelOfFortune; }
            set
            {
                if (Equals(logicWheelOfFortune, value))
                {
                    return;
                }
                logicWheelOfFortune = value;
                // SpinAvailable and HasAds are computed from logic, so their changes are raised
                // along with this one.
                OnPropertyChanged("SpinAvailable");
                OnPropertyChanged("HasAds");
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Signal dispatched by SpinWheel with the winning index; OnItemSelected listens to it
        /// between Awake and OnDestroy.
        /// </summary>
        [Inject]
        public WheelOfFortuneSpinFinished WheelOfFortuneSpinFinished { get => wheelOfFortuneSpinFinished; set { if (object.Equals(wheelOfFortuneSpinFinished, value)) { return; } wheelOfFortuneSpinFinished = value; OnPropertyChanged("WheelOfFortuneSpinFinished"); } }


        [Binding]
        public WOFItemViewModel PrizeModel
        {
            get { return prizeModel; }
            set
            {
                if (Equals(prizeModel, value))
                {
                    return;
                }
                prizeModel = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public bool BtnWatchAdEnable
        {
            get
            {
                // Computed from mode, whose setter raises this change.
                return mode == Mode.WatchAd;
            }
        }

        [Binding]
        public ObservableList<WOFItemViewModel> WOFItemViewModels
        {
            get { return wofItems; }
            set
            {
                if (Equals(wofItems, value))
                {
                    return;
                }
                wofItems = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public string remainingSpins
        {
            get { return remainingSpinsText; }
            set
            {
                if (String.Equals(remainingSpinsText, value, StringComparison.Ordinal))
                {
                    return;
                }
                remainingSpinsText = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public string txtTimer
        {
            get { return timerText; }
            set
            {
                if (String.Equals(timerText, value, StringComparison.Ordinal))
                {
                    return;
                }
                timerText = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public string txtDescription
        {
            get { return descriptionText; }
            set
            {
                if (String.Equals(descriptionText, value, StringComparison.Ordinal))
                {
                    return;
                }
                descriptionText = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public bool txtNoAdsOn
        {
            get
            {
                return mode == Mode.NoAd;
            }
        }

        [Binding]
        public bool txtTimerActive
        {
            get
            {
                return mode == Mode.Timer;
            }
        }

        [Binding]
        public bool ShowPrizeAnimation
        {
            get { return showPrizePanel; }
            set
            {
                if (showPrizePanel == value)
                {
                    return;
                }
                showPrizePanel = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public bool ReadyForSpin
        {
            get { return isReady; }
            set
            {
                if (isReady == value)
                {
                    return;
                }
                isReady = value;
                // SpinAvailable reads ReadyForSpin, so its change is raised here as well.
                OnPropertyChanged("SpinAvailable");
                OnPropertyChanged();
            }
        }

        [Binding]
        public bool SpinAvailable
        {
            // True only when items are set up and the logic allows a spin; logic must be injected
            // before this is read.
            get { return ReadyForSpin && logic.CanSpin(); }
        }

        [Binding]
        public bool CanClose
        {
            // Closing is blocked only in Spin mode; UpdateView passes the negation of this to the
            // window manager.
            get { return mode != Mode.Spin; }
        }

        public bool IsSpinning
        {
            get { return isSpinning; }
            set
            {
                if (isSpinning == value)
                {
                    return;
                }
                isSpinning = value;
                OnPropertyChanged();
            }
        }
        #endregion

        private Mode mode
        {
            get { return this.currentMode; }
            set {
                if (this.currentMode == value)
                {
                    return;
                }
                this.currentMode = value;
                // These properties have no setters, so every change of mode has to announce them.
                OnPropertyChanged("BtnWatchAdEnable");
                OnPropertyChanged("txtNoAdsOn");
                OnPropertyChanged("txtTimerActive");
                OnPropertyChanged("CanClose");
                OnPropertyChanged("mode");
            }
        }


        //wheel of fortune UI item
        private View.WheelOfFortune.SpinWheel wheel
        {
            get { return this.spinWheel; }
            set
            {
                if (Equals(this.spinWheel, value))
                {
                    return;
                }
                this.spinWheel = value;
                OnPropertyChanged();
            }
        }


        //is there ads in the game
        private bool HasAds
        {
            get { return logic.IsRewardedVideoAvailable(); }
        }

        /**
         * start show rewarded video
         */
        [Binding]
        public void WatchAd()
        {
            // AdWatched is the callback; only a true result counts the view in the logic.
            logic.ShowRewardedVideo(AdWatched);
        }

        /**
         * after rewarded video was watched
         */
        private void AdWatched(bool result)
        {
            if (result)
            {
                this.logic.IncViews();
            }
        }

        /**
         * start spin in logic and in ui
         */
        [Binding]
        public void Spin()
        {
            // Without a spin allowed by the logic nothing changes, not even ReadyForSpin.
            if (!logic.CanSpin()) { return; }

            if (ReadyForSpin)
            {
                IsSpinning = true;
                // The wheel takes the winning index from the logic and animates; its finish signal
                // arrives in OnItemSelected.
                wheel.Spin();
            }
            // Cleared whether or not the wheel started, so repeated calls do nothing until
            // SetUpItems sets it again after the spin.
            ReadyForSpin = false;
        }

        private WindowManager _windowManager;
        protected override void Awake()
        {
            base.Awake();
            // The window manager is cached here because UpdateView needs it for
            // PreventWindowClose.
            _windowManager = GUIRoot.instance.windows;
            UpdateView();
            wheel = GetComponentInChildren<View.WheelOfFortune.SpinWheel>();
            // Subscribing before any spin can start ensures the finish signal is never missed.
            WheelOfFortuneSpinFinished.AddListener(OnItemSelected);
            SetUpItems();
        }
        protected override void OnDestroy()
        {
            // Removing the listener keeps the signal from calling into a destroyed window.
            WheelOfFortuneSpinFinished.RemoveListener(OnItemSelected);
        }

        //fill in item list
        private void SetUpItems()
        {
            // A new list replaces the old one, so bindings receive a change notification for the
            // property itself.
            WOFItemViewModels = new ObservableList<WOFItemViewModel>();
            for (int i = 0; i < logic.Items.Count; i++)
            {
                var item = logic.Items[i];
                var rewardVisualOptions = VisualRewarder.PrepareVisualOptionsFor(item.Reward);
                // The index i sets each item's rotation (i * 30 degrees) and must match the index
                // the wheel reports.
                WOFItemViewModels.Add(new WOFItemViewModel(rewardVisualOptions.Icon, item.Reward.Amount.ToString(), i));
            }
            // Setting ReadyForSpin at the end re-enables spinning once the new items exist.
            ReadyForSpin = true;
        }

        /**
         * finish a free spin and rebuild the items
         */
        private void OnSpinCompleted()
        {
            // Only a spin that UpdateView flagged as free is completed as free in the logic.
            if (isPerformingFreeSpin)
            {
                logic.CompleteFreeSpin();
                isPerformingFreeSpin = false;
            }
            // Items are reshuffled and rebuilt after every spin, so the next spin uses a new
            // layout.
            logic.RandomizeItems();
            SetUpItems();
        }

        /**
         * after the spin is ended
         */
        private void OnItemSelected(int idx)
        {
            // PrizeModel keeps this item object even after SetUpItems replaces the list, so the
            // prize panel still shows the won item.
            PrizeModel = WOFItemViewModels[idx];
            ShowPrizeAnimation = true;
            // The flag is read before OnSpinCompleted clears it; reordering these calls would
            // report every free spin as a paid one.
            logic.GiveRewardForSpin(idx,!isPerformingFreeSpin);
            OnSpinCompleted();
            IsSpinning = false;
        }

        /**
         * hide the prize after it was taken
         */
        [Binding]
        public void OnPrizeReceived()
        {
            // The view is refreshed before the panel hides, so mode and texts already reflect the
            // spin just made.
            UpdateView();
            ShowPrizeAnimation = false;
        }

        /// <summary>
        /// Set by UpdateView when the logic has free spins and cleared by OnSpinCompleted after the
        /// free spin finishes.
        /// </summary>
        private bool isPerformingFreeSpin;

        private void UpdateView()
        {
            //select mode: free spins, timer and number of spins
            if (logic.HasFreeSpins())
            {
                // Once a free spin is flagged, later calls return early and leave texts and mode
                // alone until that spin completes.
                if (!isPerformingFreeSpin)
                {
                    remainingSpins = Loc.Get("idFreeSpin");
                    isPerformingFreeSpin = true;
                    mode = Mode.Spin;
                }
                return;
            }

            if (logic.Timer != null)
            {
                txtDescription = Loc.Get("idWheelNeedtoWait");
            }
            else
            {
                // Rules text when an ad or a spin is available, otherwise the no-ads text.
                txtDescription = HasAds || logic.CanSpin() ? Loc.Get("idWheelRules") : Loc.Get("idWheelNoAds");
            }

            // For example, with SpinsMade 2 and SpinsMax 5 this shows the localized label followed
            // by " : 2/5".
            remainingSpins = (Loc.Get("wheelRmnngSpns") + " : " + string.Format("{0}/{1}",logic.SpinsMade,logic.SpinsMax));

            if (logic.Timer != null)
            {
                mode = Mode.Timer;
            }
            else
            {
                // Priority order: a running timer, then an available spin, then an available ad,
                // and otherwise the no-ad mode.
                mode = logic.CanSpin() ? Mode.Spin :HasAds? Mode.WatchAd:Mode.NoAd;
            }

            // Closing the window is blocked only while in Spin mode.
            _windowManager.PreventWindowClose(!CanClose);
        }

        /// <summary>
        /// Selects which button or text is shown; each value drives one computed bindable flag.
        /// </summary>
        private enum Mode
        {
            NoAd,
            WatchAd,
            Spin,
            Timer
        }


        /**
         * go to next time: update time text
         */
        void LateUpdate()
        {
            if (logic.Timer != null)
            {
                // The timer text is updated only while time remains; at zero the logic timer is
                // reset and the text is left as it was that frame.
                if (logic.Timer.SecondsToFinish > 0)
                {
                    txtTimer = Loc.Get("wheelSpnsRst")
                               + " " + PrintHelper.GetTimeString(logic.Timer.TimeSpan);
                }

                else
                {
                    logic.ResetTimer();
                }
            }
            // Called every frame so mode and texts follow logic changes such as timer expiry or a
            // watched ad.
            UpdateView();
        }
    }
}
