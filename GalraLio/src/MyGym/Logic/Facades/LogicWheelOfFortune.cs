/*
 * Builds a twelve-slot prize list for a wheel of fortune, grants the chosen slot to the player
 * profile, and counts spins against ad views, starting a cooldown timer once the spin limit is
 * reached. RandomizeItems runs at Start and fills the slots in a fixed order: tiered coins and
 * bucks, a juice, a fruit, a sport resource, two expansion or storage picks that cannot repeat,
 * and an equipment count scaled by level. OnItemSelected counts a spin, then adds the reward and
 * reports it to analytics. IncViews and IncSpins together decide CanSpin. Spin and view counts and
 * the timer live in one WheelOfFortuneData object, which the IPersistent members save and restore,
 * fast-forwarding the timer by the offline time on load.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Facades;
using System;
using UnityEngine;


using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Facades
{
    public class LogicWheelOfFortune : LogicComponent<PresentationWheelOfFortune, LogicWheelOfFortune>, IPersistent
    {
        /// <summary>
        /// Rebuilt by RandomizeItems. A position in this list is the slot index that OnItemSelected
        /// receives.
        /// </summary>
        public List<Cost> items = new List<Cost>();
        /// <summary>
        /// Stays null until InitDefaultData, OnPreLoad, Deserialize or OnLoadSkipped assigns it, so
        /// the properties that read data throw before loading.
        /// </summary>
        private WheelOfFortuneData data = null;

        class WheelOfFortuneData
        {
            public int spinsMade;
            public int viewsMade;
            /// <summary>
            /// Null means no cooldown is running. CreateTimer sets it when spins reach the maximum,
            /// and ResetTimer clears it.
            /// </summary>
            public TimerFloat timer;
        }

        private int spinsMax => DataTables.instance.balanceData.WheelOfFortune.maxSpins;
        private int secondsToReset => DataTables.instance.balanceData.WheelOfFortune.secondsToReset;

        [Inject] public WheelOfFortuneSpinFinished WheelOfFortuneSpinFinished { get; set; }

        public int spinsMade => data.spinsMade;
        public int viewsMade => data.viewsMade;
        /// <summary>
        /// Shows spins made, not spins left: 3 made with a maximum of 5 gives "3/5".
        /// </summary>
        public string remainingSpins => $"{spinsMade}/{spinsMax}";
        /// <summary>
        /// Float division, so a spinsMax of zero gives infinity or NaN instead of throwing.
        /// </summary>
        public float remainingSpinsRatio => (float)spinsMade / (float)spinsMax;
        public TimerFloat timer => data.timer;
        public bool isAvailable => playerProfile.level >= DataTables.instance.balanceData.WheelOfFortune.startLevel;
        public int levelOfUnlock => DataTables.instance.balanceData.WheelOfFortune.startLevel;

        string IPersistent.propertyName => "WheelOfFortuneData";
        Type IPersistent.propertyType => typeof(WheelOfFortuneData);
        public Priority LoadPriority => Priority.Simple;

        protected override void Start()
        {
            base.Start();

            RandomizeItems();
        }

        /// <summary>
        /// The integer Random.Range excludes its upper bound, so tier 1 at level 4 gives 80 to 119
        /// coins. Any tier other than 1 to 3 falls back to tier 1.
        /// </summary>
        private Cost RndCoins(int tier = 1)
        {
            int count = 0;
            var playerLevel = playerProfile.level;

            switch (tier)
            {
                case 1:
                {
                    count = Random.Range(20 * playerLevel, 30 * playerLevel);
                    break;
                }
                case 2:
                {
                    count = Random.Range(40 * playerLevel, 50 * playerLevel);
                    break;
                }
                case 3:
                {
                    count = Random.Range(60 * playerLevel, 70 * playerLevel);
                    break;
                }
                default:
                {
                    return RndCoins(1);
                }
            }

            return new Cost(Cost.CostType.CoinsOnly, count, 0);
        }

        /// <summary>
        /// Bucks amounts are fixed per tier and not random. Unknown tiers fall back to tier 1.
        /// </summary>
        private Cost RndBucks(int tier = 1)
        {
            int count = 0;

            switch (tier)
            {
                case 1:
                {
                    count = 1;
                    break;
                }
                case 2:
                {
                    count = 4;
                    break;
                }
                case 3:
                {
                    count = 20;
                    break;
                }
                default:
                {
                    return RndBucks(1);
                }
            }

            return new Cost(Cost.CostType.BucksOnly, count, 0);
        }

        /// <summary>
        /// Picks uniformly from the list. With removeAfterSelect, the pick is removed from the
        /// caller's list, so later calls on the same list cannot return it again. A null or empty
        /// list yields tier-1 coins instead.
        /// </summary>
        private Cost RndResource(List<ResourceType> list, int count = 1, bool removeAfterSelect = false)
        {
            if (list != null && list.Count > 0)
            {
                var idx      = Random.Range(0, list.Count);
                var resource = list[idx];

                if (removeAfterSelect)
                {
                    list.Remove(resource);
                }

                return new Cost(resource, count);
            }

            return RndCoins(1);
        }

        public void RandomizeItems()
        {
            // This local list is shared by both expansion picks below, and removal after each pick
            // keeps the two slots different.
            List<ResourceType> expand = new List<ResourceType>(new[] {
                    ResourceType.Expand_01, ResourceType.Expand_02, ResourceType.Expand_03, ResourceType.Expand_04, ResourceType.Storage_01, ResourceType.Storage_02,
                    ResourceType.Storage_03, ResourceType.Storage_04
            });
            items.Clear();
            
            Debug.Log($"{string.Join(",", gameCore.shopUltimate.AvailableSportResources)}");
            
            items.Add(RndCoins(1));
            items.Add(RndBucks(1));
            items.Add(RndResource(gameCore.juiceBar.availableJuices, 1, false));
            items.Add(RndResource(expand, 1, true));
            items.Add(RndResource(gameCore.juiceBar.availableFruits, 1, false));
            // Integer division: level 25 gives 2 + 2 = 4 items.
            items.Add(new Cost(ResourceType.Equip_01, 2 + playerProfile.level / 10));
            items.Add(RndCoins(2));
            items.Add(RndBucks(2));
            items.Add(RndResource(gameCore.shopUltimate.AvailableSportResources, 1, false));
            items.Add(RndResource(expand, 1, true));
            items.Add(RndCoins(3));
            items.Add(RndBucks(3));
        }

        /// <summary>
        /// The spin is counted before the index is checked, so a bad index still uses up a spin and
        /// can start the timer.
        /// </summary>
        public void OnItemSelected(int idx)
        {
            IncSpins();

            if (idx >= 0 && idx < items.Count)
            {
                var research = items[idx];
                playerProfile.AddReward(items[idx], new MoneyInfo("WheelOfFortune", "reward"), true, false);
                ReportAnalyticsReward(research);
            }
            else
            {
                Debug.LogError("LogicWheelOfFortune:OnItemSelected wrong idx");
            }
        }

        private void ReportAnalyticsReward(Cost cost)
        {

            // Keeps "error" for any cost type not handled below.
            string type = "error";

            switch (cost.type)
            {
                case Cost.CostType.BucksOnly:
                    type = "Bucks";
                    break;
                case Cost.CostType.CoinsOnly:
                    type = "Coins";
                    break;
                case Cost.CostType.ResourcesOnly:
                    type = cost.resourceType.ToString();
                    break;
            }
            
            PersistentCore.instance.Analytics.GameEvent("Wheel Of Fortune", new GameEventParam("Level", gameCore.playerProfile.level), new GameEventParam("reward", type), new GameEventParam("Amount", cost.value));
        }

        /// <summary>
        /// Saves on this frame, not soon, so the cooldown start is stored right away.
        /// </summary>
        private void CreateTimer()
        {
            data.timer = new TimerFloat(secondsToReset);
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }
        
        public void SpinEnded()
        {
            WheelOfFortuneSpinFinished.Dispatch();
        }

        #region Ads fogging

        /// <summary>
        /// Clears the cooldown and both counters, allowing a new round of views and spins.
        /// </summary>
        public void ResetTimer()
        {
            data.timer = null;
            data.viewsMade = 0;
            data.spinsMade = 0;

            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        /// <summary>
        /// Each spin needs an unused view, and no cooldown may be running. For example, with 2
        /// views, 1 spin, a maximum of 5 and a null timer, the result is true.
        /// </summary>
        public bool CanSpin()
        {
            // if timer is not null then spins was ended
            return timer == null && (viewsMade > spinsMade && spinsMade < spinsMax);
        }

        /// <summary>
        /// Reaching the maximum starts the cooldown timer, which itself forces a save this frame.
        /// </summary>
        public void IncSpins()
        {
            data.spinsMade++;
            if (spinsMade >= spinsMax)
            {
                CreateTimer();
            }

            gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
        }

        /// <summary>
        /// Each view allows one more spin through CanSpin.
        /// </summary>
        public void IncViews()
        {
            data.viewsMade++;
            gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
        }

        #endregion
        
        #region IPersistent
        void IPersistent.InitDefaultData()
        {
            data = new WheelOfFortuneData();
        }

        /// <summary>
        /// Any other object type is rejected, and data is left unchanged.
        /// </summary>
        bool IPersistent.Deserialize(object obj)
        {
            if (obj is WheelOfFortuneData)
            {
                data = (WheelOfFortuneData)obj;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the live data object itself.
        /// </summary>
        object IPersistent.Serialize()
        {
            return data;
        }

        void IPersistent.OnPreLoad()
        {
            data = new WheelOfFortuneData();
        }

        void IPersistent.OnLoaded(bool success)
        { }

        /// <summary>
        /// Runs the timer forward by the seconds spent offline, so the cooldown keeps counting down
        /// between sessions. The presenter refreshes afterwards.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            if (data.timer != null)
            {
                data.timer.FastForward((float)(timePassedSinceSave.TotalSeconds));
            }

            Presenter.OnPostLoad();
        }

        /// <summary>
        /// Starts with empty counts and no timer when loading is skipped.
        /// </summary>
        void IPersistent.OnLoadSkipped()
        {
            data = new WheelOfFortuneData();
        }
        #endregion
    }
}
