/*
 * Drives a data-bound window that shows the idle-trainer reward and its ways to claim it. The
 * cost, coin and duration values are read from an injected LogicIdleTrainer, so Logic must be set
 * before Awake runs. Awake builds one item per trainer, adds empty slots up to the length of the
 * trainer unlock table, and subscribes to advertisement events that refresh the rewarded-video
 * flag. Each user action ends in ReadyToClose, either directly or once the logic reports success.
 * OnDestroy hands out the reward and removes the event handlers.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Trainers.Idle.Logic;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld;
using Binding = UnityWeld.Binding.BindingAttribute;

namespace GalraLio.MyGym.Trainers.Idle.Windows
{
    [Binding]
    public sealed class IdleTrainerWindowViewModel : WindowViewModel
    {
        #region Fields
        private LogicIdleTrainer logic;
        private bool isRewardedVideoAvailable;
        private UnityWeld.Binding.ObservableList<IdleTrainerItemViewModel> itemViewModels;

        [Inject]
        public LogicIdleTrainer Logic
        {
            private get
            {
                return this.logic;
            }
            // The derived bindings read through Logic, so replacing it re-raises their
            // notifications; assigning the same instance raises nothing.
            set
            {
                if (Equals(this.logic, value)) return;
                this.logic = value;
                this.OnPropertyChanged("FitBucksCost");
                this.OnPropertyChanged("RewardCoins");
                this.OnPropertyChanged("OfflineDurationTime");
                this.OnPropertyChanged("Logic");
            }
        }

        [Binding]
        public bool IsRewardedVideoAvailable
        {
            get
            {
                return this.isRewardedVideoAvailable;
            }
            private set
            {
                if (this.isRewardedVideoAvailable == value) return;
                this.isRewardedVideoAvailable = value;
                this.OnPropertyChanged("IsRewardedVideoAvailable");
            }
        }

        [Binding]
        public int FitBucksCost
        {
            get { return this.Logic.Configs.FitBucksCost; }
        }

        [Binding]
        public int RewardCoins
        {
            // A null reward from the logic is shown as 0 coins.
            get { return this.Logic.RewardCoins ?? 0; }
        }

        [Binding]
        public string OfflineDurationTime
        {
            // Produces "<localized label> : <time string>"; a null offline duration is formatted
            // as TimeSpan.Zero.
            get { return string.Format("{0} : {1}", Loc.Get("idIdleDuration"), PrintHelper.GetTimeString(this.Logic.OfflineDuration ?? TimeSpan.Zero)); }
        }

        [Binding] public UnityWeld.Binding.ObservableList<IdleTrainerItemViewModel> ItemViewModels
        {
            get
            {
                return itemViewModels;
            }
            private set
            {
                if (Equals(this.itemViewModels, value)) return;
                itemViewModels = value;
                this.OnPropertyChanged("ItemViewModels");
            }
        } 
        #endregion Fields

        #region Methods

        protected override void Awake()
        {
            base.Awake();

            this.ItemViewModels = new UnityWeld.Binding.ObservableList<IdleTrainerItemViewModel>();
            // Materialized once so the count used for the empty slots matches the items just
            // added.
            var trainers = this.Logic.Trainers.ToList();

            foreach (var trainerModel in trainers)
            {
                this.ItemViewModels.Add(new IdleTrainerItemViewModel(trainerModel));
            }

            // With 5 unlock entries and 3 trainers, 2 items with a null model fill the remaining
            // slots; if there are more trainers than entries, the value is negative and the loop
            // adds nothing.
            var remainVideoAddCount = DataTables.instance.trainerUnlocks.Length - trainers.Count();
            for (var i = 0; i < remainVideoAddCount; i++)
            {
                this.ItemViewModels.Add(new IdleTrainerItemViewModel(null));
            }

            // All three events run the same refresh, and the direct call sets the initial value
            // before any event fires.
            Advertisements.instance.onRewardedVideoWatched += UpdateOverheadUI;
            Advertisements.instance.onRewardedVideoAvailable += UpdateOverheadUI;
            Advertisements.instance.UpdateAdverticementEnabled_Callback += UpdateOverheadUI;
            this.UpdateOverheadUI();

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The reward is given when the window is destroyed, and the negated IsClosed is passed
            // to GiveReward.
            this.Logic.GiveReward(!IsClosed);
            // Unsubscribing keeps the advertisement instance from calling into a destroyed view
            // model.
            Advertisements.instance.onRewardedVideoWatched -= UpdateOverheadUI;
            Advertisements.instance.onRewardedVideoAvailable -= UpdateOverheadUI;
            Advertisements.instance.UpdateAdverticementEnabled_Callback -= this.UpdateOverheadUI;
        }

        private void UpdateOverheadUI()
        {
            this.IsRewardedVideoAvailable = this.Logic.IsRewardedVideoAvailable();
        }



        [Binding]
        public void WatchAd()
        {
            // AdWatched is passed as the callback and receives the ad's result.
            this.Logic.ShowRewardedVideo(AdWatched);
        }

        [Binding]
        public void MultiplierRewardWithFitBucks()
        {
            // The window stays open when the logic returns false.
            if (this.Logic.MultiplierRewardWithFitBucks())
            {
                ReadyToClose();
            }
        }

        [Binding]
        public void ClimeReward()
        {
            ReadyToClose();
        }

        [Binding]
        public void Closed()
        {
            ReadyToClose();
        }

        private void AdWatched(bool result)
        {
            if (result)
            {
                // A false result gives no multiplier and leaves the window open.
                this.Logic.GiveMultiplierReward();
                ReadyToClose();
            }
        }



        #endregion Methods
    }
}
