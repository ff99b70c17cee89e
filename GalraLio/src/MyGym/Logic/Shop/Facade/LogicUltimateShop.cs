/*
 * Builds the game's shop catalogue and runs the logic around it: sport-resource purchases, unlock
 * timers, new-item badges, promo offers and rewarded ads. PreStart fills a single item list from
 * the data tables and injects each item. GetItems and the lock and level properties read from that
 * list. Start subscribes to level-up and IAP purchase events, and CleanUp removes the same
 * handlers. Shared state lives in the shop's persistent data (new items, sport-resource timers,
 * purchased paints, promo info), and changes to it schedule a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Achievements;
using GalraLio.MyGym.Core.Advertisement;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;
using CostType = GalraLio.MyGym.Data.Cost.CostType;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public class LogicUltimateShop : LogicComponent<PresentationUltimateShop, LogicUltimateShop>
    {
        [Inject] public NewItemsCountUpdated NewItemsCountUpdated { get; set; }
        [Inject] public LevelUpSignal LevelUpSignal { get; set; }
        [Inject] public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }

        /// <summary>
        /// Sport features stay locked while the sport club room's expand stage is zero or below.
        /// </summary>
        public bool SportFeaturesLocked { get { return gameCore.roomManager.GetRoomExpandStage(gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub)) <= 0; } }
        public bool DecorLocked { get { return DecorStartLevel > playerProfile.level; } }
        /// <summary>
        /// Min throws on an empty sequence, so this needs at least one decor item in the catalogue.
        /// </summary>
        public int DecorStartLevel { get { return GetItems<DecorShopItem>().Min(item => item.Estate.levelRequirement); } }
        /// <summary>
        /// A promo id of -1 marks "no active promo". OnIAPPurchase and GetTimerForPromoPurchase
        /// write that value.
        /// </summary>
        public bool IsPromoPurchaseEnable { get { return data.promoInfo != null && data.promoInfo.promoPurchaseId >= 0; } }
        /// <summary>
        /// Yields 0 when promo info is missing, so this alone cannot tell "no promo" from promo 0.
        /// IsPromoPurchaseEnable makes that distinction.
        /// </summary>
        public int CurrentPromoId { get { return data.promoInfo == null ? 0 : data.promoInfo.promoPurchaseId; } }
        public bool PromoPurchaseWasShow { get { return data.promoInfo != null && data.promoInfo.wasShow; } }

        private LogicShop.PersistentData data { get { return gameCore.shop.persistentData; } }
        /// <summary>
        /// Passed to AddResource so sport resources are force-bought while any tutorial runs.
        /// </summary>
        public bool ForceBuySportResource { get { return isAnyTutorialRunning; } }
        public CostType AdvertisementRewardType { get; private set; } = CostType.BucksOnly;
        public bool IsClubInEditMode { get { return gameCore.equipmentManager.isInEditMode; } }
        /// <summary>
        /// Item ids are cast directly to ResourceType, so sport-resource ids double as enum values.
        /// </summary>
        public List<ResourceType> AvailableSportResources { get { return GetItems<SportResourceShopItem>().Where(item => !item.GetLock().IsLockedByGymExpand).Select(item => (ResourceType)item.Id).ToList(); } }

        /// <summary>
        /// Filled once in PreStart. Insertion order is the order GetItems returns.
        /// </summary>
        private readonly List<ShopItem> allItems = new List<ShopItem>(256);

        public List<T> GetItems<T>() where T : ShopItem
        {
            // OfType builds a new list on every call, so callers can modify the result without
            // touching the catalogue.
            return allItems.OfType<T>().ToList();
        }

        protected override void Start()
        {
            base.Start();

            // The listener is added only when the signal was injected. CleanUp makes the same
            // check, so add and remove stay paired.
            if (LevelUpSignal != null)
                LevelUpSignal.AddListener(OnLevelUp);

            // Removed again in CleanUp. Without that, the shop event would keep calling a
            // cleaned-up component.
            gameCore.shop.onIAPProcessPurchase += OnIAPPurchase;
        }

        protected override void CleanUp()
        {
            base.CleanUp();

            if(LevelUpSignal != null)
                LevelUpSignal.RemoveListener(OnLevelUp);

            gameCore.shop.onIAPProcessPurchase -= OnIAPPurchase;
        }

        protected override void PreStart()
        {
            base.PreStart();

            var dataTables = DataTables.instance;

            // The category order here sets GetItems order. BestEquipmentForTrainerLevel depends on
            // equipment rows keeping their table order.
            allItems.AddRange(dataTables.equipmentShop.Select(EquipShopItem.Prepare));
            allItems.AddRange(dataTables.decorShop.Select(DecorShopItem.Prepare));
            allItems.AddRange(dataTables.shopInterior.Select(InteriorShopItem.Prepare));
            allItems.AddRange(dataTables.sportEquipment.Select(SportEquipShopItem.Prepare));
            allItems.AddRange(dataTables.sportResources.Select(SportResourceShopItem.Prepare));
            var shopItemsData = dataTables.bankShop;
            // Rows 0 to 11 are regular bank items; the third argument is true for rows 0 to 5 and
            // false for rows 6 to 11. Row 12 is the promo purchase, so bankShop needs at least 13
            // rows.
            for (var i = 0; i < 12; i++)
                allItems.Add(BankShopItem.Parse(shopItemsData[i], i, i <= 5));
            allItems.Add(BankShopItem.ParsePromoPurchase(shopItemsData[12], 12));

            // Injection runs only after every item is built, so each item has its dependencies
            // before any caller reads it.
            foreach (var shopItem in allItems)
                Binder.injector.Inject(shopItem, false);
        }

        /// <summary>
        /// Scans equipment from the end and returns the last item whose trainer level is at most
        /// level. For example, trainer levels [1,3,5] with level 4 return the level-3 item. If none
        /// qualifies it falls back to the first item, and First throws on an empty list.
        /// </summary>
        public EstateType BestEquipmentForTrainerLevel(int level)
        {
            var items = GetItems<EquipShopItem>();
            for (var i = items.Count - 1; i >= 0; i--)
            {
                var item = items[i];
                if (item.TrainerLevel <= level)
                    return item.Estate;
            }
            return items.First().Estate;
        }

        public bool TryBuy(SportResourceShopItem item)
        {
            // Exactly one unit is added. On success the profile is saved this frame and the
            // BuySportResource event is broadcast.
            var moneyInfo = new MoneyInfo("SportResource", ((ResourceType)item.Id).ToString());
            // Money is spent before the resource is added; if AddResource fails the money is
            // returned and an error is logged.
            if (gameCore.playerProfile.SpendMoney(item.Cost, moneyInfo))
            {
                if (gameCore.playerProfile.storage.AddResource((ResourceType) item.Id, 1, forceBuySportResource: ForceBuySportResource, moneyInfo: new MoneyInfo("Shop", ((ResourceType) item.Id).ToString())))
                {
                    ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                    StaticEvent<BuySportResource.Delegate>.Send();

                    return true;
                }
                gameCore.playerProfile.AddReward(item.Cost, moneyInfo);
                Debug.LogError("Can't add buyed resource " + item.Id + " to storage");
            }
            return false;
        }

        public bool IsInteriorOwned(InteriorShopItem item)
        {
            // A paint counts as owned when its id appears in the purchased paints list.
            return data.purchasedPaints.Exists(i => i == item.Id);
        }

        /// <summary>
        /// Allows at most one timer per item id; a second call logs an error and returns null. The
        /// duration comes from the matching sport-resource row, and if several rows match, the last
        /// one wins. With no match or a zero duration the timer runs 60 seconds.
        /// </summary>
        public TimerFloat AddTimerForItem(SportResourceShopItem item)
        {
            var data = this.data;
            if (data.timersSportRes.ContainsKey(item.Id))
            {
                Debug.LogError("ACHTUNG. Can't add timer second time");
                return null;
            }

            var sportResources = DataTables.instance.sportResources;
            var unlockTime = 0f;
            foreach (var sportResource in sportResources)
                if ((int)sportResource.id == item.Id)
                    unlockTime = sportResource.unlockTimeSeconds;

            if (unlockTime == 0)
                unlockTime = 60;

            var timer = new TimerFloat(unlockTime);
            this.data.timersSportRes.Add(item.Id, timer);

            return timer;
        }

        public bool IsEquipmentAvailableToBuy(EstateType equip)
        {
            // Returns true only for an equipment item that exists in the shop and whose lock is
            // off. Unknown estate ids give false.
            var itemInStore = GetItems<EquipShopItem>().Where(item => item.Estate.id == equip.id).FirstOrDefault();
            if (itemInStore != null && !itemInStore.GetLock().IsLocked)
                return true;
            return false;
        }

        /// <summary>
        /// A finished timer (zero seconds left) is removed from persistent data but still returned
        /// on this call, so the caller sees completion. Later calls return null.
        /// </summary>
        public TimerFloat GetTimerForItem(ShopItem item)
        {
            var data = this.data;
            if (data.timersSportRes.ContainsKey(item.Id))
            {
                var timer = this.data.timersSportRes[item.Id];
                if (timer.secondsToFinish == 0)
                    data.timersSportRes.Remove(item.Id);
                return timer;
            }
            return null;
        }

        /// <summary>
        /// Logs an error instead of throwing when the item has no timer.
        /// </summary>
        public void RemoveTimerForItem(ShopItem item)
        {
            var data = this.data;
            if (data.timersSportRes.ContainsKey(item.Id))
                data.timersSportRes.Remove(item.Id);
            else
                Debug.LogError("Can't remove timer");
        }

        /// <summary>
        /// New items are flagged before promos are checked, and then a fresh rewarded video is
        /// requested.
        /// </summary>
        private void OnLevelUp(int lvl)
        {
            DetectNewItems();
            gameCore.shop.DetectNewPromo();

            Advertisements.instance.RequestRewardedVideo();
        }

        public List<NewItemType> GetNew()
        {
            return data.newItems;
        }

        public void MarkNewItemsAsSeen(ShopItemType category)
        {
            // Saves and notifies only when at least one entry of that category was removed.
            var removed = data.newItems.RemoveAll(x => x.category == category);
            if (removed > 0)
            {
                ScheduleSave(ScheduledSaveType.SaveSoon);
                NewItemsCountUpdated.Dispatch(data.newItems.Count);
            }
        }

        private void DetectNewItems()
        {
            var lvl = gameCore.playerProfile.level;
            // Only items whose cost level equals the player's current level are considered.
            foreach (var item in allItems.Where(item => item.Cost.level == lvl))
            {
                NewItemType type;
                type.id = item.Id;
                type.category = item.Type;

                // Bank, sport-resource and sport-equipment items never get a "new" badge.
                if (type.category != ShopItemType.Bank && type.category != ShopItemType.SportResources && type.category != ShopItemType.SportEquip)
                    data.newItems.Add(type);
            }

            // Dispatched even when nothing was added, so listeners always get the current count.
            NewItemsCountUpdated.Dispatch(data.newItems.Count);
        }

        public bool IsRewardedVideoAvailable(bool noLimits = false)
        {
            // Both gates must pass: the balance-data start level and the ad provider's own
            // availability.
            var checkLevelEnable = gameCore.playerProfile.level >= DataTables.instance.balanceData.Advertisement.startLevel;
            var checkAdvertisementAvailable = Advertisements.instance.IsRewardedVideoAvailable(noLimits);
            return checkLevelEnable && checkAdvertisementAvailable;
        }

        public bool IsRewardedVideoAvailable(string placement, bool noLimits = false)
        {
            var checkLevelEnable = gameCore.playerProfile.level >= DataTables.instance.balanceData.Advertisement.startLevel;
            var checkAdvertisementAvailable = Advertisements.instance.IsRewardedVideoAvailable(placement, noLimits);
            return checkLevelEnable && checkAdvertisementAvailable;
        }

        public bool IsRewardedVideoAvailableForTV()
        {
            // TV placement additionally requires the enableOnTVLevel threshold.
            var enableForTVLevel = gameCore.playerProfile.level >= DataTables.instance.balanceData.Advertisement.enableOnTVLevel;
            return IsRewardedVideoAvailable() && enableForTVLevel;
        }

        /// <summary>
        /// Nothing is granted here. The Cost handed to the callback must be passed to
        /// ConfirmRewardedAd. The player's fitBucks are passed to the ad provider.
        /// </summary>
        public bool ShowRewardedAd(Action<bool, Cost> callback, string placement = null)
        {
            return Advertisements.instance.ShowRewardedAd((result, count, currencyName) =>
            {
                // Reset first so a previous ad's reward type never leaks into this result. A null
                // currency name still invokes the callback, with a None cost that is not granted.
                AdvertisementRewardType = CostType.BucksOnly;

                if (currencyName == null)
                {
                    callback.Invoke(result == ShowResult.Finished, new Cost(CostType.None, 0));
                    return;
                }

                // A name containing "FitBucks" gives bucks and one containing "Coins" gives coins;
                // any other name falls back to bucks. For example, "Coins" with count 50 yields
                // Cost(CoinsOnly, 50).
                if (currencyName.Contains("FitBucks"))
                     AdvertisementRewardType = CostType.BucksOnly;
                else if (currencyName.Contains("Coins"))
                    AdvertisementRewardType = CostType.CoinsOnly;
                else
                    AdvertisementRewardType = CostType.BucksOnly;

                callback.Invoke(result == ShowResult.Finished, new Cost(AdvertisementRewardType, count));
                
            }, gameCore.playerProfile.fitBucks, placement);
        }

        /// <summary>
        /// Reports only whether the ad finished; count and currency name are ignored.
        /// </summary>
        public bool ShowRewardedAd(Action<bool> callback, string placement = null)
        {
            return Advertisements.instance.ShowRewardedAd((result, count, currencyName) =>
            {
                callback.Invoke(result == ShowResult.Finished);
            }, gameCore.playerProfile.fitBucks, placement);
        }

        public void ConfirmRewardedAd(Cost reward)
        {
            // A None cost, as produced for a missing currency name, is only warned about and never
            // granted.
            if (reward.type != CostType.None)
                gameCore.playerProfile.AddReward(reward, new MoneyInfo("RewardedVideo", "RewardedVideo"));
            else
                Debug.LogWarning(
                    "LogicShop:ConfirmRewardedAd: trying to claim reward for advertisement without it being set to something.");
        }

        [CanBeNull]
        public BankShopItem FindShopItemByIAPProductId(string iapProductId)
        {
            return gameCore.shop.FindShopItemByIAPProductId(iapProductId);
        }

        [UsedImplicitly]
        private void OnIAPPurchase(BankShopItem item)
        {
            // A product id containing "promo" ends the active offer by setting its id to -1, which
            // disables IsPromoPurchaseEnable.
            if (item.BankData != null && item.BankData.iapProductId.Contains("promo"))
            {
                data.promoInfo.promoPurchaseId = -1;
            }

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            Presenter.OnPurchaseIAP();
        }

        [CanBeNull]
        public TimerFloat GetTimerForPromoPurchase()
        {
            if (data.promoInfo != null && data.promoInfo.promoPurchaseId >= 0)
            {
                var timer = data.promoInfo.promoTimeLeft;
                // On expiry the promo id is cleared, but the timer is still returned this once.
                // Later calls return null.
                if (timer.secondsToFinish == 0)
                    gameCore.shop.persistentData.promoInfo.promoPurchaseId = -1;
                
                return timer;
            }

            return null;
        }

        public void InitPromoPurchase()
        {
            // Starts the promo countdown only once per offer, because wasShow is set here and
            // blocks any restart.
            if (data.promoInfo != null && data.promoInfo.promoPurchaseId >= 0 && !PromoPurchaseWasShow)
            {
                // This local shadows the data property, so the persistent fields below must be
                // reached through this.data.
                var data = DataTables.instance.promoPurchases[CurrentPromoId];

                // The duration comes from the promoPurchases table row indexed by the current
                // promo id.
                this.data.promoInfo.promoTimeLeft = new TimerFloat((float)data.duration.TotalSeconds);
                this.data.promoInfo.wasShow = true;
                gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            }
        }
    }
}
