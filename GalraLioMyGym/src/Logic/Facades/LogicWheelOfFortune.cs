/*
 * Runs the wheel-of-fortune feature. It holds the current wheel items, picks a weighted random
 * slot, grants that slot's reward, and counts rewarded-video views and spins until a cooldown
 * timer starts. A spin is allowed when a free spin is pending, or when no timer exists and views
 * exceed spins below the configured maximum. Reaching the maximum creates the timer, and
 * ResetTimer clears the timer together with both counters. Free spins are kept only in memory and
 * announce each change through WheelOfFortuneChangeFreeSpin. The IPersistent hooks create or
 * replace the save model, and after a load WofSavePostProcessor normalizes the counters before the
 * timer is advanced by the time spent away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.WheelOfFortune;
using Galralio.Base.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Facades
{
    public class LogicWheelOfFortune : LogicComponent, IPersistent<WheelOfFortuneSaveModel>
    {
        [Inject] public IWheelItemsProvider WheelItemsProvider { get; set; }
        [Inject] public ShoppingProvider ShoppingProvider { get; set; }
        [Inject] public DataTables DataTables { get; set; }
        [Inject] public IRewarder Rewarder { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public LogicAdvertisements LogicAdvertisements { get; set; }
        [Inject] public WheelOfFortunePrizeReceived WheelOfFortunePrizeReceived { get; set; }
        [Inject] public WheelOfFortuneChangeFreeSpin WheelOfFortuneChangeFreeSpin { get; set; }
        public List<WheelItem> Items { get; private set; } = new List<WheelItem>();


        /// <summary>
        /// Set by InitDefaultData, OnPreLoad, OnLoadSkipped or Deserialize. SpinsMade and ViewsMade
        /// read it without a null check, while Timer tolerates null.
        /// </summary>
        private WheelOfFortuneSaveModel data;
        public int SpinsMade => data.SpinsMade;
        public int ViewsMade => data.ViewsMade;
        public TimerFloat Timer => data?.Timer;
        public int SpinsMax => Configs.Views;
        public int SecondsToReset => Configs.Reset;
        /// <summary>
        /// Compares the profile level with the configured MinLevel, and an equal level counts as
        /// unlocked.
        /// </summary>
        public bool IsAvailable => PlayerProfile.level >= LevelOfUnlock;
        public int LevelOfUnlock => Configs.MinLevel;
        /// <summary>
        /// A missing timer and a timer at or below zero seconds both count as finished.
        /// </summary>
        public bool IsTimerFinished => Timer == null || Timer.SecondsToFinish <= 0;
        private GalraLio.MyGym.Data.WheelOfFortune Configs => DataTables.instance.RewardedVideosPlacements.WheelOfFortune;
        private string advertisementPlacement = "WheelOfFortune";
        public Priority LoadPriority { get; } = Priority.Highest;
        
        private int _freeSpinCounter;
        /// <summary>
        /// Not part of the save model. The setter dispatches the change signal only when the value
        /// really changes, so completing a spin at zero raises nothing.
        /// </summary>
        private int freeSpins
        {
            get { return _freeSpinCounter; }
            set
            {
                if(value == _freeSpinCounter) return;

                _freeSpinCounter = value;
                WheelOfFortuneChangeFreeSpin?.Dispatch();
            }
        }

        public void GiveFreeSpin()
        {
            freeSpins++;
        }

        public void CompleteFreeSpin()
        {
            // Clamped, so extra completions leave the count at zero instead of going negative.
            freeSpins = Math.Max(freeSpins - 1, 0);
        }

        public bool HasFreeSpins()
        {
            return freeSpins > 0;
        }

        /// <summary>
        /// Replaces the whole list. Spin returns an index into this list and GiveRewardForSpin
        /// reads the same index, so refilling the list between those two calls changes which reward
        /// an index means.
        /// </summary>
        public void RandomizeItems()
        {
            Items.Clear();
            Items.AddRange(WheelItemsProvider.GetItems());
        }

        public int Spin()
        {
            // A new map is built from the current Items on every call. If one WheelItem instance
            // appears twice, IndexOf returns its first position.
            var map = new WeightedMap<WheelItem>(new System.Random());

            foreach (var item in Items)
            {
                map.Add(item, item.Weight);
            }

            return Items.IndexOf(map.Get());
        }
        
        /// <summary>
        /// The spin is counted before the index is checked, so an index outside Items still uses up
        /// a spin, logs an error and grants nothing.
        /// </summary>
        public void GiveRewardForSpin(int idx, bool incrementSpins)
        {
            if (incrementSpins)
            {
                IncSpins();
            }
            
            if (idx >= 0 && idx < Items.Count)
            {
                var reward = Items[idx].Reward;
                // Grants the reward with no particle or explosion position, then dispatches it so
                // listeners such as the 3D view can refresh.
                Rewarder.GiveReward(new RewardOptions() { Reward = reward, Particles = OptionalPosition.Empty, Explosion = OptionalPosition.Empty });                
                WheelOfFortunePrizeReceived.Dispatch(reward);
            }
            else
            {
                Debug.LogError("LogicWheelOfFortune:OnItemSelected wrong idx");
            }
        }

        public bool IsRewardedVideoAvailable()
        {
            return LogicAdvertisements.IsRewardedVideoAvailable(Configs.PlacementStr, false);
        }

        public bool ShowRewardedVideo(Action<bool> callback)
        {
            return LogicAdvertisements.ShowRewardedVideo(callback, Configs.PlacementStr);
        }

        private void CreateTimer()
        {
            data.Timer = new TimerFloat(SecondsToReset);
            ScheduleSave();
        }

        /// <summary>
        /// Clears the cooldown and both counters at once, so a new view is needed before the next
        /// regular spin.
        /// </summary>
        public void ResetTimer()
        {
            data.Timer = null;
            data.ViewsMade = 0;
            data.SpinsMade = 0;
            ScheduleSave();
        }

        /// <summary>
        /// Free spins skip both the timer and the view count. Otherwise any timer blocks, even a
        /// finished one, until ResetTimer removes it. With max 3, Views 2 and Spins 1 returns true,
        /// while Views 1 and Spins 1 returns false.
        /// </summary>
        public bool CanSpin()
        {
            if (HasFreeSpins())
            {
                return true;
            }
            
            if (Timer != null)
            {
                return false;
            }

            return ViewsMade > SpinsMade && SpinsMade < SpinsMax;
        }

        /// <summary>
        /// With max 3, the third counted spin creates a timer of SecondsToReset seconds.
        /// </summary>
        private void IncSpins()
        {
            data.SpinsMade++;
            if (SpinsMade >= SpinsMax)
            {
                CreateTimer();
            }
            ScheduleSave(ScheduledSaveType.SaveSoon);
        }

        public void IncViews()
        {
            data.ViewsMade++;
            ScheduleSave(ScheduledSaveType.SaveSoon);
        }

        /// <summary>
        /// InitDefaultData, OnPreLoad and OnLoadSkipped all start from an empty model, and
        /// Deserialize swaps in the loaded one.
        /// </summary>
        void IPersistent.InitDefaultData()
        {
            data = new WheelOfFortuneSaveModel();
        }

        bool IPersistent<WheelOfFortuneSaveModel>.Deserialize(WheelOfFortuneSaveModel obj)
        {
            data = obj;
            return true;
        }

        WheelOfFortuneSaveModel IPersistent<WheelOfFortuneSaveModel>.Serialize()
        {
            return data;
        }

        void IPersistent.OnPreLoad()
        {
            data = new WheelOfFortuneSaveModel();
        }

        void IPersistent.OnLoaded(bool success)
        {            
        }

        /// <summary>
        /// Normalizing runs first, so a timer that PostProcess creates here is also fast-forwarded
        /// by the time spent away. This keeps the cooldown running while the game is closed.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            var postProcessor = new WofSavePostProcessor();
            
            postProcessor.PostProcess(data, SpinsMax, SecondsToReset);
            
            data.Timer?.FastForward((float)timePassedSinceSave.TotalSeconds);
        }

        void IPersistent.OnLoadSkipped()
        {
            data = new WheelOfFortuneSaveModel();
        }
    }
    
    /// <summary>
    /// Brings loaded counters back into line with the current maximum and timer rules before the
    /// loaded state is used.
    /// </summary>
    public class WofSavePostProcessor
    {
        public void PostProcess(WheelOfFortuneSaveModel data, int spinsMax, int secondsToReset)
        {
            // Limit reached without a timer. With no unspent views a cooldown starts; otherwise
            // both counters shift down by the surplus. With max 3, Views 5 and Spins 4, surplus is 2,
            // giving Views 3 and Spins 2.
            if (data.Timer == null && data.SpinsMade >= spinsMax)
            {
                if (data.ViewsMade <= data.SpinsMade)
                {
                    data.Timer = new TimerFloat(secondsToReset);
                }
                else
                {
                    int surplus = data.ViewsMade - spinsMax;
                    data.ViewsMade -= surplus;
                    data.SpinsMade -= surplus;
                    // Guards against the subtraction pushing spins below zero.
                    data.SpinsMade = Mathf.Max(0, data.SpinsMade);
                }
            }

            // A timer is only kept at the limit, so a saved timer with spins below the maximum is
            // dropped and the wheel becomes usable again.
            if (data.Timer != null && data.SpinsMade < spinsMax)
            {
                data.Timer = null;
            }

            // Spins never exceed views, and neither value exceeds the max. Example: a timer, Spins
            // 3, Views 6 and max 3 end as Spins 3 and Views 3.
            data.SpinsMade = Mathf.Min(data.SpinsMade, data.ViewsMade, spinsMax);
            data.ViewsMade = Mathf.Min(data.ViewsMade, spinsMax);
        }
    }
}
