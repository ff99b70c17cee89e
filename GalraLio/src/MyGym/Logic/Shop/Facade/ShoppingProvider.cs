/*
 * Holds the persisted shop state and the list of shops that read it. The save model arrives
 * through Deserialize or is created by OnLoadSkipped. It must exist before PrepareShops,
 * AddInterior or the timer and new-item methods run. PrepareShops injects each shop and then hands
 * it the model, so purchased interiors are restored. Level-ups record newly unlocked items and
 * dispatch their count. Buying a sport resource starts a countdown stored in the model; after load
 * it is fast-forwarded by the offline time, and it is dropped lazily once it reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Achievements.BuySportResource;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Analytics;
using GalraLio.MyGym.Logic.Core.Saves.Data.Fields;
using GalraLio.MyGym.Logic.Core.Settings;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public class ShoppingProvider : LogicComponent, IPersistent<ShopSaveModel>
    {
        [Inject] 
        public NewItemsCountUpdated NewItemsCountUpdated { get; set; }

        [Inject] 
        public Estate.IEquipmentManager EquipmentManager { get; set; }
        
        [Inject] 
        public PlayerProfile.IPlayerProfileManager PlayerProfile { get; set; }
        
        [Inject]
        public LevelUpSignal LevelUpSignal { get; set; }
        


        ShopSaveModel saveModel;
        ISkipSettings cachedSportResourceItemSkipSettings;
        /// <summary>
        /// Starts with the default shop. RegisterShop appends more shops without checking for a
        /// repeated Id.
        /// </summary>
        readonly List<Shop> shops = new List<Shop> {new DefaultShop()};

        #region Serialization

        public Priority LoadPriority => Priority.Simple;
        
        #endregion



        #region Public
        
        /// <summary>
        /// Looks up by the literal id, so it throws if no registered shop reports that id.
        /// </summary>
        public Shop DefaultShop
        {
            get { return GetShop("Default"); }
        }
        
       
        
        public void RegisterShop(Shop shop)
        {
            shops.Add(shop);
        }

        public Shop GetShop(string name)
        {
            // First throws when no shop has the id; when ids repeat, the earliest registered shop
            // wins.
            return shops.First(shop => shop.Id == name);
        }
        
        public List<Shop> AllShops
        {
            // Returns a new list, so callers can't add or remove shops through it.
            get { return shops.ToList();}
        }

        public ISkipSettings SportResourceItemSkipSettings
        {
            get
            {
                // Built once from balance data on first access and reused afterwards.
                return cachedSportResourceItemSkipSettings ??
                       (cachedSportResourceItemSkipSettings = new BalanceDataSkipSettings(DataTables.instance.balanceData.Shop.sportResourceItemSkipSettings));
            }
        }

        public void AddInterior(InteriorShopItem item)
        {
            // Adds each interior id once, and schedules a save only when the id was new.
            if(!saveModel.PurchasedPaints.Exists(i => i == item.Id)) {
                saveModel.PurchasedPaints.Add(item.Id);
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            }
        }

        public void PrepareShops()
        {
            foreach (var shop in shops)
            {
                // Injection comes before Prepare so the shop's injected services are set when it
                // fills its items.
                Binder.injector.Inject(shop, false);
                shop.Prepare(saveModel);
            }
        }

        #endregion



        #region Lifecycle

        protected override void Start()
        {
            base.Start();

            LevelUpSignal?.AddListener(OnLevelUp);

            // Subscribed here and removed in CleanUp; without the removal, the static event would
            // keep calling this instance after cleanup.
            StaticEvent<Delegate, SportResourceShopItem>.Event += OnBuySportResourceEvent;
        }

        protected override void CleanUp()
        {
            base.CleanUp();

            LevelUpSignal?.RemoveListener(OnLevelUp);

            StaticEvent<Delegate, SportResourceShopItem>.Event -= OnBuySportResourceEvent;
        }


        void OnLevelUp(int lvl)
        {
            DetectNewItems();
        }

        void DetectNewItems()
        {
            // The level is read from the profile, not from the signal's argument.
            var lvl = PlayerProfile.level;
            // Items with a null price are skipped. Bank, sport resource and sport equipment items
            // can match the level, but the check below keeps them out of the new list.
            var newEquipment = DefaultShop.GetItems<ShopItem>().Where(item => {
                return item.Price != null && item.Price.Level == lvl;
            });
            
            foreach (var item in newEquipment)
            {
                NewItemType newItem;
                newItem.id = item.Id;
                newItem.category = item.Type;
                if (newItem.category != ShopItemType.Bank
                    && newItem.category != ShopItemType.SportResources
                    && newItem.category != ShopItemType.SportEquip)
                {
                    saveModel.NewItems.Add(newItem);
                }
            }

            // The count is dispatched even when nothing was added.
            NewItemsCountUpdated.Dispatch(saveModel.NewItems.Count);
        }

        public List<NewItemType> GetNew()
        {
            return saveModel.NewItems;
        }

        public void MarkNewItemsAsSeen(ShopItemType category)
        {
            // The save and the dispatch happen only when at least one entry was removed.
            var count = saveModel.NewItems.RemoveAll(x => x.category == category);
            if (count > 0)
            {
                ScheduleSave(ScheduledSaveType.SaveSoon); 
                NewItemsCountUpdated.Dispatch(saveModel.NewItems.Count);
            }
        }
        
        #endregion



        #region Public
        public bool IsInteriorOwned(InteriorShopItem item)
        {
            return saveModel.PurchasedPaints.Exists(i => i == item.Id);
        }
        
        public TimerFloat GetTimerForItem(ShopItem item)
        {
            // Expired timers are removed here on lookup, so a finished timer and a missing one
            // both return null.
            if (saveModel.Timers.TryGetValue(item.Id, out var timer)) {
                if (timer.SecondsToFinish > 0)
                    return timer;
                
                saveModel.Timers.Remove(item.Id);
            }

            return null;
        }

        public void RemoveTimerForItem(SportResourceShopItem item)
        {
            if (saveModel.Timers.ContainsKey(item.Id)) {
                saveModel.Timers.Remove(item.Id);
            } else {
                // A missing timer is logged, not thrown.
                Debug.LogError("Can't remove timer");
            }
        }
        #endregion

        #region Serialization
        
        public void OnPreLoad()
        {
        }
        
        public void OnLoaded(bool success)
        {
        }
        
        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            if (saveModel.Timers != null) {
                foreach (var t in saveModel.Timers) {
                    // Each timer's FastForward receives the seconds elapsed since the save.
                    t.Value.FastForward((float)timePassedSinceSave.TotalSeconds);
                }
            }

            // Dispatching after load lets listeners show the restored new-item count.
            NewItemsCountUpdated.Dispatch(saveModel.NewItems.Count);
        }

        public void OnLoadSkipped()
        {
            InitDefaultData();
            // A fresh game starts with interior id 0 already owned.
            saveModel.PurchasedPaints.Add(0);
        }

        public void InitDefaultData()
        {
            saveModel = new ShopSaveModel();
        }

        public ShopSaveModel Serialize()
        {
            return saveModel;
        }

        public bool Deserialize(ShopSaveModel obj)
        {
            // The given model replaces the current one as is.
            saveModel = obj;
            return true;
        }
        #endregion

        void OnBuySportResourceEvent(SportResourceShopItem item)
        {
            AddTimerForItem(item);
        }

        void AddTimerForItem(SportResourceShopItem item)
        {
            // A second purchase while a timer exists is logged and ignored, keeping the original
            // countdown.
            if (saveModel.Timers.ContainsKey(item.Id)) {
                Debug.LogError("Can't add timer second time");
                return;
            }

            var sportResConfig = DataTables.instance.sportResources;
            var timeInSecond = 0f;

            // Configs are matched by id; if several match, the last one's unlock time wins.
            foreach (var sportResource in sportResConfig) {
                if ((int)sportResource.Id == item.Id) {
                    timeInSecond = sportResource.UnlockTimeSeconds;
                }
            }

            // A missing config or a zero unlock time falls back to 60 seconds. Example: a config
            // with 300 gives a 300-second timer, and no match gives 60.
            if (timeInSecond == 0f) {
                timeInSecond = 60;
            }

            var timer = new TimerFloat(timeInSecond);
            saveModel.Timers.Add(item.Id, timer);
        }
    }
}
