/*
 * Keeps a 28-slot daily reward calendar for the player. The slots are filled from the
 * dailyBonusDays table rows of the highest table level that is not above the player's level, one
 * slot is the current day, and only that slot can be claimed. All state sits in one
 * DailyBonusSaveModel that the save system drives through the IPersistent methods: OnPreLoad
 * blanks it, OnLoaded or OnLoadSkipped may regenerate it, and OnPostLoad rebuilds missing items
 * and moves the day to the first unclaimed slot. Unlock grants the reward and sets acceptedByUser,
 * OnCloseByUserClick then advances the day, and the new-day signal clears acceptedByUser so the
 * next slot becomes claimable.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using static GalraLio.MyGym.Data.Cost;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Presentation.Quests;
using UnityEngine;
using DailyBonusDataNew = GalraLio.MyGym.Data.DailyBonus.DailyBonusDataNew;
using EventSystem = GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Quests.DailyBonus
{
    public class DailyBonusLogic : BaseLogicNested, IPersistent<DailyBonusSaveModel>
    {
        #region ACCESSORS

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public SaveRequested SaveRequested { get; set; }

        [Inject]
        public IAnalytics Analytics { get; set; }

        [Inject]
        public NewDayStarted NewDayStarted { get; set; }

        [Inject]
        public NextDayDetector NextDayDetector { get; set; }

        [Inject]
        public IStorage Storage { get; set; }
        
        #endregion

        #region PROPERTIES

        public DailyBonusItemLogicNew[] items => persistentData.items;

        /// <summary>
        /// Нумерация от 0
        /// </summary>
        public int currentDay => persistentData.data.dayNumber;

        public bool accepedByUser => persistentData.data.acceptedByUser;

        public Priority LoadPriority => Priority.High;

        #endregion

        #region FIELDS

        public PresentationDailyBonus presenter;

        public const int cSuperBonusPeriod = 7;
        /// <summary>
        /// itemsSize and daysCount are both 28, so the day index that SetNextDay wraps at daysCount
        /// always addresses a slot of the items array.
        /// </summary>
        private static readonly int itemsSize = 28;
        private static readonly int daysCount = 28;

        private DailyBonusSaveModel persistentData;
        /// <summary>
        /// Set when OnPostLoad had to rebuild the calendar; the next OnNewDay call is then
        /// swallowed once, without clearing acceptedByUser or saving.
        /// </summary>
        private bool isFirstTime = false;
        /// <summary>
        /// Records whether the level gate was already open, so OnLevelUp rebuilds only on the
        /// level-up that opens it.
        /// </summary>
        private bool wasAvailable = false;

        #endregion

        #region CONSTRUCTION

        public DailyBonusLogic()
        {
            // The static event holds a reference to this instance until Destroy unsubscribes it.
            EventSystem.StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUp;
        }

        public void Start()
        {
            NewDayStarted.AddListener(OnNewDay);
        }

        public void Destroy()
        {
            NewDayStarted.RemoveListener(OnNewDay);
            EventSystem.StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUp;
        }

        #endregion

        #region HELPERS

        private void UpdateData()
        {
            // Below the lowest table level the items are left untouched, so slots emptied by
            // OnPreLoad stay null.
            if (!IsAvailableByLevel()) return;

            // Slot i takes the row at position i among the current level's rows sorted by dayIdx,
            // so that level needs at least items.Length rows or the array index throws.
            for (int i = 0; i < items.Length; i++)
            {
                var dailyDay = GetDay(i);
                
                // A fresh item per slot means any rebuild drops all claimed flags.
                items[i] = new DailyBonusItemLogicNew();
                items[i].Generate(dailyDay);
            }
        }

        private void Generate()
        {
            persistentData.data = new DailyBonusDataNew();
            persistentData.items = new DailyBonusItemLogicNew[itemsSize];

            UpdateData();
        }

        private DailyBonusDay GetDay(int index_)
        {
            var level = GetNearestLevel();
            
            // No table level is at or below the player's level; UpdateData checks this through
            // IsAvailableByLevel before it calls here.
            if (level == -1) return null;
            
            var days = DataTables.instance.dailyBonusDays.Where(day => day.level == level).OrderBy(day => day.dayIdx);
            var daysArray = days.ToArray();
            return daysArray[index_];
        }

        private int[] levelsList;
        
        private int GetNearestLevel()
        {
            // Distinct table levels are collected once and sorted ascending. Example: levels {3,
            // 10, 20}, player level 12: 3 and 10 are taken in turn, 20 is above, so 10 is
            // returned; at player level 2 the first level is already above and -1 comes back.
            if (levelsList == null)
            {
                var dict = new System.Collections.Generic.Dictionary<int, int>();
                foreach (var outputsExchange in DataTables.instance.dailyBonusDays)
                {
                    if (!dict.ContainsKey(outputsExchange.level))
                    {
                        dict.Add(outputsExchange.level, 0);
                    }
                }
                levelsList = dict.Keys.ToArray();
                Array.Sort(levelsList);
            }
            
            var result = -1;
            foreach (var level in levelsList)
            {
                if (level > this.PlayerProfile.level)
                    return result;

                result = level;
            }

            return result;
        }

        #endregion
        
        #region IMPLEMENTATION

        private bool InterruptBecauseOfFullStorage(int idx)
        {
            // An out-of-range index is logged and reported as interrupted, so Unlock grants
            // nothing.
            if (idx < 0 || idx >= items.Length)
            {
                Debug.LogError("DailyBonusLogic::Unlock : wrong idx");
                return true;
            }

            var item = items[idx];
            // The slot's resources must fit completely; otherwise StorageIsFull is sent with true
            // and the claim is refused.
            if (Storage.CanAcceptResourcesCompletely(item.data.reward.resources)) 
                return false;

            EventSystem.StaticEvent<StorageIsFull.Delegate, bool>.Send(true);

            return true;
        }
        
        public void Unlock(int idx)
        {
            // The storage check runs before the day and claimed checks, so a full storage is
            // signalled even for a slot that is not today's.
            if (InterruptBecauseOfFullStorage(idx)) return;
            if (idx != currentDay) return; 
            var logic = items[idx];
            if (logic.data.claimed) return;

            // The reward is granted before Claim marks the slot. Analytics reports the resource id
            // for resource-only costs and the cost type name otherwise.
            PlayerProfile.AddPriceAsReward(logic.data.reward.ToItemPrice(),
                new SpendingInfo("DailyBonus", "Reward"),
                true, fx: true);
            Analytics.GameEvent("DailyBonusComplete", new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam("Reward",
                    logic.data.reward.type == CostType.ResourcesOnly
                        ? logic.data.reward.resourceType.Id
                        : logic.data.reward.type.ToString()),
                new GameEventParam("Amount", logic.data.reward.GetAllAmount()));
            logic.Claim();

            EventSystem.StaticEvent<DailyBonusClaimed.Delegate>.Send();
            // This makes IsAvailable false and lets OnCloseByUserClick advance the day.
            persistentData.data.acceptedByUser = true;
        }

        private void OnNewDay(int days)
        {
            if (isFirstTime)
            {
                isFirstTime = false;
                return;
            }
            
            if (persistentData?.data == null)
            {
                Generate();
            }

            // The day number is not changed here; clearing the flag only reopens the current slot,
            // which OnCloseByUserClick has already advanced.
            persistentData.data.acceptedByUser = false;

            // presenter is a public field set from outside and must be assigned before the first
            // new-day signal arrives.
            presenter.UpdateHUD();
            
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        /// <summary>
        /// Example: dayNumber 5 becomes 6; dayNumber 27 plus 1 gives 28, which is at least
        /// daysCount, so the day becomes 0 and all slots are rebuilt from the player's current
        /// level.
        /// </summary>
        private void SetNextDay(int days_ = 1)
        {
            var day = persistentData.data.dayNumber;
            day += days_;
            if (day >= daysCount)
            {
                day = 0;
                UpdateData();
            }

            persistentData.data.dayNumber = day;

            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        /// <summary>
        /// Builds the calendar only on the level-up that first crosses the lowest table level;
        /// wasAvailable is set on post-load and by that level-up.
        /// </summary>
        private void OnLevelUp(int level)
        {
            if (!wasAvailable && IsAvailableByLevel())
            {
                wasAvailable = true;
                Generate();
            }
        }

        public void OnCloseByUserClick()
        {
            // Closing without a claim keeps the same day. After a claim the save is requested,
            // GetDailyBonus is sent, and the day advances, with SetNextDay requesting a save
            // again.
            if (persistentData.data.acceptedByUser)
            {
                SaveRequested.Dispatch(SaveType.OnThisFrame);
                EventSystem.StaticEvent<GetDailyBonus.Delegate>.Send();
                SetNextDay();
            }
        }

        public bool IsAvailableByLevel()
        {
            return !(GetNearestLevel() == -1);
        }
        
        public bool IsAvailable()
        {
            if (!IsAvailableByLevel()) return false;
            
            // Requires persistentData.data to be set, which OnPreLoad and Generate ensure.
            return !persistentData.data.acceptedByUser;
        }
        
        void IPersistent.InitDefaultData()
        {
            persistentData = new DailyBonusSaveModel();
        }

        bool IPersistent<DailyBonusSaveModel>.Deserialize(DailyBonusSaveModel obj)
        {
            // The loaded model is kept as given; missing items and the day number are corrected in
            // OnPostLoad.
            persistentData = obj;

            return true;
        }

        DailyBonusSaveModel IPersistent<DailyBonusSaveModel>.Serialize()
        {
            return persistentData;
        }

        /// <summary>
        /// Before deserialization the model gets blank data and 28 null slots, so a failed or
        /// skipped load leaves nothing stale for OnLoaded or OnLoadSkipped to rebuild over.
        /// </summary>
        void IPersistent.OnPreLoad()
        {
            if (persistentData == null)
            {
                persistentData = new DailyBonusSaveModel();
            }

            persistentData.data = new DailyBonusDataNew();
            persistentData.items = new DailyBonusItemLogicNew[itemsSize];
        }

        void IPersistent.OnLoaded(bool success)
        {
            if (!success)
            {
                Generate();
            }
        }
        
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            NextDayDetector.OnPostLoad(timePassedSinceSave);

            // Recorded before the gate check, so a later level-up does not rebuild a calendar that
            // was already available at load.
            wasAvailable = IsAvailableByLevel();

            if (!IsAvailableByLevel()) return;

            if (persistentData.items != null)
            {
                for (int i = 0; i < persistentData.items.Length; i++)
                {
                    // Any empty slot or slot data triggers a full rebuild and returns early,
                    // keeping the day that the fresh data holds.
                    if (persistentData.items[i]?.data == null)
                    {
                        isFirstTime = true;
                        Generate();
                        return;
                    }
                }
            }
            else
            {
                // Unlike the loop branch, this one goes on into the scan below after the rebuild.
                isFirstTime = true;
                Generate();
            }

            // The first unclaimed slot becomes the current day; for example, slots 0 to 3 claimed
            // and slot 4 open gives dayNumber 4. If all 28 are claimed, the calendar is rebuilt.
            int ansIndex = -1;
            for (int i = 0; i < persistentData.items.Length; i++)
            {
                if (!persistentData.items[i].data.claimed)
                {
                    ansIndex = i;
                    break;
                }
            }

            if (ansIndex < 0)
            {
                Generate();
            }
            else
            {
                persistentData.data.dayNumber = ansIndex;
            }
        }
        
        void IPersistent.OnLoadSkipped()
        {
            Generate();
        }

        #endregion
    }
}
