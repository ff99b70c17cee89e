/*
 * Holds the player's stored resources and capacity in a StorageData object and applies adds,
 * spends and capacity upgrades to it. Successful adds and spends request a same-frame save and
 * send a static storage-updated event with total, capacity and ratio; adds, spends and upgrades
 * fire StorageUpdated. Capacity values such as CapacityRatio, CanUpgrade, CapacityNext and the
 * upgrade cost are read straight from data, which InitDefaultData or Deserialize must create
 * before any member is used. Price helpers turn resource and currency shortfalls into a bucks-only
 * Cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using static GalraLio.MyGym.Data.BalanceData;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Player;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Storables {
    public class Storage : LogicComponent, IStorage, IPersistent<StorageSaveModel> {
        /// <summary>
        /// Null until InitDefaultData or Deserialize runs; every property below reads through it.
        /// </summary>
        private StorageData data;
        public Priority LoadPriority { get { return Priority.Simple; } }

        [Inject]
        public IWallet Wallet { get; set; }
        
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        
        [Inject]
        public StorageUpdatedSignal StorageUpdated { get; set; }
        
        /// <summary>
        /// True once the stored total reaches capacity, e.g. 50 of 50; a total above capacity also
        /// counts as full.
        /// </summary>
        public bool IsFull {
            get { return Capacity <= CountTotal; }
        }

        /// <summary>
        /// When full, collecting is still allowed if an OverCapActivator is set and returns true;
        /// with no activator a full storage refuses.
        /// </summary>
        public bool CanCollect {
            get { return !IsFull || IsFull && OverCapActivator != null && OverCapActivator(); }
        }

        public int Capacity {
            get { return data.capacity; }
        }

        /// <summary>
        /// Clamped at zero because the total can exceed capacity, e.g. capacity 50 with total 55
        /// gives 0 rather than -5.
        /// </summary>
        public int CapacityAvailable {
            get { return Math.Max(Capacity - CountTotal, 0); }
        }

        public int CountTotal {
            get { return data.countTotal; }
        }

        public float CapacityRatio {
            get { return data.capacityRatio; }
        }

        public bool CanUpgrade {
            get { return data.canUpdgrade; }
        }

        public int CapacityNext {
            get { return data.capacityNext; }
        }

        public Cost CapacityUpgradeCost {
            get { return data.capacityUpgradeCost; }
        }

        /// <summary>
        /// Settable but not readable from outside; CanCollect invokes it on every read, so its
        /// answer can change between calls.
        /// </summary>
        public Func<bool> OverCapActivator { private get; set; }

        public Dictionary<StorableType, int> Storables {
            get { return data.resources; }
        }

        /// <summary>
        /// An empty request is accepted even when full. Otherwise it fails if collecting is blocked
        /// or any resource lacks a balance entry, then compares the summed amounts to free space:
        /// with capacity 100 and total 90, requests of 4 and 5 pass (9 &lt;= 10) while 4 and 7 do
        /// not. Free space here is not clamped, so in a full storage any positive request fails
        /// even when the over-cap activator lets CanCollect pass.
        /// </summary>
        public bool CanAcceptResourcesCompletely(Dictionary<StorableType, int> requiredResources) {
            if (!requiredResources.Any()) {
                return true;
            }
            int resourcesCount = 0;
            if (!CanCollect) return false;

            foreach (KeyValuePair<StorableType, int> resource in requiredResources) {
                StorageBalance.ResourceBalance resourceBalance;
                if (!DataTables.instance.balanceData.Storage.Resources.TryGetValue(resource.Key, out resourceBalance)) {
                    Debug.LogWarningFormat("Cannot accept resource to storage: {0}, balance data inavailable or resource is disabled.", resource.Key);
                    return false;
                }
                resourcesCount += resource.Value;
            }
            int capacityAvailable = Capacity - CountTotal;
            return resourcesCount <= capacityAvailable;
        }

        public int GetResourcesCount(StorableType type) {
            return data.GetResourcesCount(type);
        }

        /// <summary>
        /// Sums the bucks needed to cover what the player lacks: resource deficits, non-coin
        /// currency shortfalls, the coin shortfall when includeCoins is set, and the cost's own
        /// bucks amount when it is bucks-only. Resources and currencies already held in full add
        /// nothing.
        /// </summary>
        public Cost GetExtraBucksPrice(ItemPrice cost, Dictionary<StorableType, int> outlackRes = null, bool includeCoins = true) {
            int bucks = 0;
            foreach (Resource res in cost.Resources) {
                StorableType resId = res.Type;
                int resAmount = res.Amount;
                int resCount = GetResourcesCount(resId);

                int deficit = resAmount - resCount;
                // A resource with a sport config adds its flat Bucks value once, whatever the
                // deficit size; any other resource is priced per missing unit, e.g. a deficit of 3
                // at price 2 adds 6.
                if (deficit > 0) {
                    SportResourceConfig sportResourceConfig = DataTables.instance.sportResources.FirstOrDefault(r => r.Id == resId);
                    if (sportResourceConfig != null) {
                        bucks += sportResourceConfig.Bucks;
                    }
                    else {
                        bucks += CurrencyExchange.PriceInFitbucks(resId) * deficit;
                    }
                    if (outlackRes != null) {
                        // Dictionary.Add throws on an existing key, so outlackRes must not already
                        // contain this resource type.
                        outlackRes.Add(res.Type, deficit);
                    }
                }
            }

            foreach (ICurrency currency in cost.Currencies.Where(currency => currency.Type != CurrencyType.Coins)) {
                if (currency.Amount > Wallet.GetAmountOf(currency.Type)) {
                    int lack = currency.Amount - Wallet.GetAmountOf(currency.Type);
                    // Rounds up, so a lack of 3 at rate 0.5 costs 2 bucks rather than 1.5.
                    bucks += Mathf.CeilToInt(currency.BucksExchangeRate * lack);
                }
            }

            Coins coins = cost.Coins();
            if (coins != null && includeCoins) {
                if (coins.Amount > Wallet.GetAmountOf(CurrencyType.Coins)) {
                    int lack = coins.Amount - Wallet.GetAmountOf(CurrencyType.Coins);
                    bucks += CurrencyExchange.CoinsToFitBucks(lack);
                }
            }

            // For a bucks-only cost the full bucks amount is added on top of any shortfalls
            // computed above.
            if (cost.IsBucksOnly()) {
                bucks += cost.FitBucks().Amount;
            }
            return new Cost(Cost.CostType.BucksOnly, bucks);
        }

        /// <summary>
        /// Advances data.capacityIdx by one; when CanUpgrade is false nothing changes and an error
        /// is logged.
        /// </summary>
        private void IncreaseCapacity() {
            if (CanUpgrade) {
                data.capacityIdx++;
            } else {
                Debug.LogError("Can't upgrade storage");
            }
        }

        /// <summary>
        /// Removes count units of a resource. A resource not held returns false, dispatching a
        /// spend event only when buyWithConvertion is set. Without force, holding fewer than count
        /// fails with no change; with force the stock is reduced anyway and the entry is removed
        /// once it reaches zero or below, e.g. 2 held and 5 spent with force leaves no entry.
        /// </summary>
        public bool SpendResource(StorableType id, SpendingInfo info, int count = 1, bool force = false, bool buyWithConvertion = false) {
            // Both category strings are equal, so buyWithConvertion does not change the analytics
            // category.
            string category = "GameRes";
            string categoryBuy = "GameRes";
            if (!data.resources.ContainsKey(id)) {
                if (buyWithConvertion) {
                    UserSpentSomething.Dispatch(categoryBuy, count, info);
                }
                return false;
            }
            int amount = data.resources[id];
            int delCount = count;
            if (amount < delCount && !force) {
                return false;
            }
            data.resources[id] = amount - delCount;

            // Dropping the entry keeps spent-out resources out of Storables and out of the
            // window's item list.
            if (data.resources[id] <= 0) {
                data.resources.Remove(id);
            }

            string resultCategory = buyWithConvertion ? categoryBuy : category;
            // Save, static event, analytics and signal all fire after the map change, so listeners
            // see the new totals.
            SaveRequested.Dispatch(SaveType.OnThisFrame);
            StaticEvent<StorageUpdatedEvent.Delegate, int, int, float>.
                Send(CountTotal, Capacity, CapacityRatio);
            UserSpentSomething.Dispatch(resultCategory, count, info);
            StorageUpdated.Dispatch();
            return true;
        }

        /// <summary>
        /// Non-positive values succeed with no change and no events. Resources without a balance
        /// entry are refused and logged as errors.
        /// </summary>
        public bool AddResource(StorableType id, int value, bool force, SpendingInfo info) {
            if (value <= 0) return true;

            StorageBalance.ResourceBalance resourceBalance;
            if (!DataTables.instance.balanceData.Storage.Resources.TryGetValue(id, out resourceBalance)) {
                Debug.LogErrorFormat("Trying to add wrong resource to storage: {0}, balance data inavailable or resource is disabled.", id);
                return false;
            }
            
            // CanCollect holds whenever any free space remains, so a storage that is not full
            // takes the whole value even past capacity, e.g. capacity 100, total 97, adding 5
            // gives 102.
            if (force || CanCollect) {
                data.Add(id, value);
            } else {
                if (IsFull) return false;
                var availableCap = Capacity - CountTotal;
                if (value <= availableCap) {
                    data.Add(id, value);
                } else {
                    data.Add(id, Mathf.FloorToInt(availableCap));
                    Debug.LogWarning("Added resource partially");
                }
            }
            SaveRequested.Dispatch(SaveType.OnThisFrame);
            // The analytics category comes from the resource's balance entry rather than from the
            // storable itself.
            UserGainedSomething.Dispatch(resourceBalance.category, value, info, false);
            var ratio = CapacityRatio;
            StaticEvent<StorageUpdatedEvent.Delegate, int, int, float>.
                Send(CountTotal, Capacity, ratio);
            StorageUpdated.Dispatch();
            return true;
        }

        /// <summary>
        /// Pays the upgrade cost through the player profile; only on success does it advance the
        /// capacity index, log analytics with the player level and new index, and fire
        /// StorageUpdated.
        /// </summary>
        public bool BuyNextUpgrade() {
            int actualPaid;
            if (PlayerProfile.SpendMoney(CapacityUpgradeCost.ToItemPrice(), new SpendingInfo("Storage", "Expand"), out actualPaid, true)) {
                IncreaseCapacity();
                Analytics.GameEvent("Storage Expand",
                    new GameEventParam("Level", PlayerProfile.level),
                    new GameEventParam("Expand level", data.capacityIdx));
                StorageUpdated.Dispatch();
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Returns only the shortfalls: a missing resource counts in full and a held one by the
        /// difference, e.g. 5 needed with 2 held gives 3. Fully covered resources are left out, so
        /// an empty result means nothing is lacking.
        /// </summary>
        public Dictionary<StorableType, int> GetResourcesShortage(Dictionary<StorableType, int> requiredResources) {
            return requiredResources.Where(requiredResource => !data.resources.ContainsKey(requiredResource.Key) ||
                                                               data.resources[requiredResource.Key] < requiredResource.Value)
                .Select(requiredResource => new KeyValuePair<StorableType, int>(requiredResource.Key,
                    data.resources.ContainsKey(requiredResource.Key)
                        ? requiredResource.Value - data.resources[requiredResource.Key]
                        : requiredResource.Value))
                .ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// Fails on the first resource whose requested amount exceeds the stored count; an empty
        /// request returns true.
        /// </summary>
        public bool CanSpendResources(Dictionary<StorableType, int> resources) {
            foreach (KeyValuePair<StorableType, int> res in resources) {
                int count = GetResourcesCount(res.Key);
                if (res.Value > count) return false;
            }
            return true;
        }

        /// <summary>
        /// The load lifecycle hooks do nothing because all state lives in data, which Deserialize
        /// replaces wholesale.
        /// </summary>
        public void OnPreLoad() {
        }

        public void OnLoaded(bool success) {
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC) {
        }

        public void OnLoadSkipped() {
        }

        /// <summary>
        /// Replaces any current state with a default StorageData.
        /// </summary>
        public void InitDefaultData() {
            data = new StorageData();
        }

        public StorageSaveModel Serialize() {
            return data.Serialize();
        }

        /// <summary>
        /// Always reports success; the save model is wrapped in a new StorageData, discarding the
        /// previous one.
        /// </summary>
        public bool Deserialize(StorageSaveModel save) {
            data = new StorageData(save);
            return true;
        }
    }
}
