/*
 * Shop logic that owns the shop's saved state and links the in-app purchase manager to the game.
 * That state is purchased paints, in-app purchase history, new-item markers, keyed timers and the
 * current promo offer. PreStart clears the data and hooks game start and save creation, and from
 * those hooks a coroutine initializes the purchase manager after a delay. Start subscribes to
 * purchase success and failure, and CleanUp removes those handlers. A completed purchase is
 * matched to a bank shop item by product id, credited through the player profile transaction that
 * also records the history entry, and then reported to analytics and listeners. Bank purchases use
 * a preview/confirm pair that holds one pending item at a time, and the save system drives loading
 * through the IPersistent hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Advertisement;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Base;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Cost;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.IAP;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.ScheduledActionQueue.ScheduledActions;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    /// <summary>
    /// Only one per GameObject; most interface members below are explicit, so callers reach them
    /// through IShopManager, IShopPurchaseProtocol or IPersistent references.
    /// </summary>
    [DisallowMultipleComponent]
    public class LogicShop : LogicComponent, IPersistent, IShopManager, IShopPurchaseProtocol<BankShopItem>
    {
        /// <summary>
        /// Forwarded from the purchase manager's Init callback, carrying success and, on failure,
        /// the reason.
        /// </summary>
        public event IAPInitializedEvent onIAPInitialized;
        /// <summary>
        /// Raised only for failures whose product maps to a bank shop item, user cancellations
        /// included, after any error dialog has been queued.
        /// </summary>
        public event IAPPurchaseFailedEvent onIAPPurchaseFailed;
        /// <summary>
        /// Raised inside the post-processing try block after crediting, so an exception from an
        /// earlier analytics call skips it.
        /// </summary>
        public event IAPProcessPurchaseEvent onIAPProcessPurchase;
        
        /// <summary>
        /// Dispatched at the end of OnPostLoad with the number of entries in newItems.
        /// </summary>
        [Inject] public NewItemsCountUpdated NewItemsCountUpdated { get; set; }

        /// <summary>
        /// A struct whose fields are list and object references, so Serialize hands out the same
        /// lists this component keeps changing.
        /// </summary>
        public PersistentData persistentData;

        [Tooltip("Valid only in developers builds.")]
        public FakeStoreUIMode fakeStoreUIMode = FakeStoreUIMode.StandardUser;
        
        /// <summary>
        /// Seconds to wait before initializing purchases on a continued game; zero or less skips
        /// the wait, but one frame is still skipped.
        /// </summary>
        public float initializationDelay = 2.0f;
        /// <summary>
        /// Delay used instead when a new save has just been created.
        /// </summary>
        public float initializationDelayFreshInstall = 3.0f;
        public CostType advertisementRewardType = CostType.BucksOnly;
        public int advertisementRewardCount = 1;

        /// <summary>
        /// Set right after Init is called, whatever its outcome, so Init is requested at most once;
        /// it stays false while no manager exists, so later calls retry.
        /// </summary>
        private bool iapInitialized;
        /// <summary>
        /// Bank item chosen in InitPreview and waiting for ConfirmPurchase or CancelPurchase; while
        /// it is set, new previews and direct BuyIAP calls are refused.
        /// </summary>
        private BankShopItem pendingBankItem;
        
        #region Logic

        public Priority LoadPriority { get { return Priority.Simple; } }

        protected override void PreStart()
        {
            base.PreStart();

            // Starts from empty, non-null collections so code running before any load sees valid
            // data.
            ReinitPersistentData();

            // These subscriptions decide when purchase initialization starts: OnGameStarted for
            // continued games, OnSaveGameCreated for new saves.
            gameCore.onGameStarted += OnGameStarted;
            gameCore.onSaveGameCreated += OnSaveGameCreated;
        }

        protected override void Start()
        {
            base.Start();

            // When no manager exists, purchase results are never received by this component.
            var iapManager = PersistentCore.instance.iapManager;
            if (iapManager != null)
            {
                iapManager.onProcessPurchase += OnIAPProcessPurchase;
                iapManager.onPurchaseFailed += OnIAPPurchaseFailed;
            }
        }

        protected override void CleanUp()
        {
            base.CleanUp();

            // Mirrors the subscriptions made in Start so the manager keeps no handlers pointing at
            // this component after cleanup.
            var iapManager = PersistentCore.instance.iapManager;
            if (iapManager != null)
            {
                iapManager.onProcessPurchase -= OnIAPProcessPurchase;
                iapManager.onPurchaseFailed -= OnIAPPurchaseFailed;
            }
        }

        /// <summary>
        /// Searches only EquipShopItem entries and returns the first whose Estate matches, or null
        /// when none does.
        /// </summary>
        EstateShopItem IShopManager.FindShopItemForEstateType(EstateType estateType)
        {
            var equipShopItems = gameCore.shopUltimate.GetItems<EquipShopItem>();
            return equipShopItems.FirstOrDefault(shopItem => shopItem.Estate == estateType);
        }

        /// <summary>
        /// Records each paint id once; a duplicate is ignored and schedules no save, while a new id
        /// schedules a save on the current frame.
        /// </summary>
        public void AddInterior(InteriorShopItem item)
        {
            if (!persistentData.purchasedPaints.Exists(i => i == item.Id))
            {
                persistentData.purchasedPaints.Add(item.Id);
                gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            }
        }

        /// <summary>
        /// Picks at most one promo: the first promoPurchases entry whose startLevel equals the
        /// player's level exactly and whose newPriceId is not in the purchase history, while the
        /// current promo is not marked shown. For example, at level 5 an unbought entry with
        /// startLevel 5 becomes the promo, with its full duration as the countdown.
        /// </summary>
        public void DetectNewPromo()
        {
            var currentLevel = gameCore.playerProfile.level;

            // Writes every recorded product id to the log.
            foreach (PurchaseHistoryItem item in persistentData.purchaseHistory)
            {
                Debug.Log(item.inAppId);
            }

            foreach (var item in DataTables.instance.promoPurchases)
            {
                if (item.startLevel == currentLevel &&
                    !persistentData.purchaseHistory.Exists(x => x.inAppId == item.newPriceId) &&
                    !persistentData.promoInfo.wasShow)
                {
                    persistentData.promoInfo.promoPurchaseId = item.id;
                    // The countdown starts at the entry's duration in seconds; OnPostLoad advances
                    // it on later loads once wasShow is true.
                    persistentData.promoInfo.promoTimeLeft = new TimerFloat((float) item.duration.TotalSeconds);
                    persistentData.promoInfo.wasShow = false;
                    // Stops at the first match, so earlier table entries take precedence.
                    break;
                }
            }
        }

        #endregion

        #region IAP

        private void TryInit()
        {
            if (!iapInitialized)
            {
                var iapManager = PersistentCore.instance.iapManager;
                if (iapManager != null)
                {
                    iapManager.Init(OnIAPInitialized);
                    iapInitialized = true;
                }
            }
        }
        
        private void OnGameStarted(bool isFreshInstall)
        {
            // Fresh installs are left to OnSaveGameCreated, which uses
            // initializationDelayFreshInstall.
            if (!isFreshInstall)
            {
                Coroutiner.StartCoroutine(TryInitJob(initializationDelay));
            }
        }

        private void OnSaveGameCreated()
        {
            Coroutiner.StartCoroutine(TryInitJob(initializationDelayFreshInstall));
        }

        /// <summary>
        /// Waits one frame, then the given seconds if positive, then tries init; a delay of 2.0
        /// gives one frame plus 2 seconds, and 0 gives just the frame. The parameter hides the
        /// field of the same name.
        /// </summary>
        private IEnumerator TryInitJob(float initializationDelay)
        {
            yield return null;

            if (initializationDelay > 0.0f)
            {
                yield return new WaitForSeconds(initializationDelay);
            }

            TryInit();
        }

        /// <summary>
        /// Empties each collection in place when it exists and creates it otherwise, so existing
        /// references see the cleared lists. It always replaces promoInfo with a fresh PromoInfo
        /// with id -1, a zero timer and not shown.
        /// </summary>
        private void ReinitPersistentData()
        {
            if (persistentData.purchasedPaints == null)
            {
                persistentData.purchasedPaints = new List<int>(initialPurchasedItemsCount);
            }
            else
            {
                persistentData.purchasedPaints.Clear();
            }

            if (persistentData.purchaseHistory == null)
            {
                persistentData.purchaseHistory = new List<PurchaseHistoryItem>(initialPurchaseHistoryCount);
            }
            else
            {
                persistentData.purchaseHistory.Clear();
            }

            if (persistentData.newItems == null)
            {
                persistentData.newItems = new List<NewItemType>();
            }
            else
            {
                persistentData.newItems.Clear();
            }

            if (persistentData.timersSportRes == null)
            {
                persistentData.timersSportRes = new Dictionary<int,TimerFloat>();
            }
            else
            {
                persistentData.timersSportRes.Clear();
            }

            persistentData.promoInfo = new PromoInfo();
        }

        private void OnIAPInitialized(bool initialized, InitializationFailureReason? initializationFailureReason)
        {
            onIAPInitialized?.Invoke(initialized, initializationFailureReason);
        }

        /// <summary>
        /// These are initial capacities only; the lists grow past them.
        /// </summary>
        private static readonly int initialPurchasedItemsCount = 16;
        private static readonly int initialPurchaseHistoryCount = 32;
        

        private void OnIAPPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A failure for a product with no bank shop item is only logged.
            var shopItem = FindShopItemByIAPProductId(product.definition.id);

            Debug.Log($"{nameof(LogicShop)}: Purchase failed. IAP Product ID: {product.definition.id}, Item: {shopItem?.Id ?? -1} ({(shopItem == null ? "?" : shopItem.Name)}), " +
                      $"Failure reason: {failureReason}.");

            if (shopItem != null)
            {
                // User cancellations skip analytics and the dialog, but listeners are still
                // notified below.
                if (failureReason != PurchaseFailureReason.UserCancelled)
                {
                    PersistentCore.instance.Analytics.GameEvent("In-App purchase Failed", "Reason", failureReason.ToString());
                    
                    var modalConfirmWindow = PersistentCore.instance.modalConfirmWindow;

                    // Localization keys are built from the enum name, so PaymentDeclined gives
                    // InAppPurchaseFailureReasonPaymentDeclinedHeader and the matching Message
                    // key; the message is then formatted with the item name.
                    var header = Loc.Get($"InApp{nameof(PurchaseFailureReason)}{failureReason.ToString()}Header");
                    var message = Loc.Get("InAppPurchaseMessageFormat", shopItem.Name, Loc.Get($"InApp{nameof(PurchaseFailureReason)}{failureReason.ToString()}Message"));
                    
                    // The close action is empty, so the dialog only informs.
                    modalConfirmWindow.QueueModalConfirmMessage(header, message, () => { }, Loc.Get("idClose"), null, "Cancel",
                                                                ModalConfirmWindow.IconType.Default);
                }

                onIAPPurchaseFailed?.Invoke(shopItem, failureReason);
            }
        }
        
        
        /// <summary>
        /// The return value tells the purchase manager whether the purchase was handled: true only
        /// when the item is found, has BankData and the profile transaction succeeds.
        /// </summary>
        private bool OnIAPProcessPurchase(Product product, string storeID)
        {
            var shopItem = FindShopItemByIAPProductId(product.definition.id);

            Debug.LogFormat($"{nameof(LogicShop)}: Purchase completed. IAP Product ID: {product.definition.id}, Item: {shopItem?.Id ?? -1} ({(shopItem == null ? "?" : shopItem.Name)}).");

            if (shopItem != null)
            {
                if (shopItem.BankData != null)
                {
                    // ReSharper disable once CollectionNeverQueried.Local
                    DataTables.instance.iapEntries.TryGetValue(product.definition.id, out IAPEntryData entryData);

                    // The record is built before the transaction so that the same instance can be
                    // added and, if needed, removed by reference.
                    var purchaseHistoryItem = new PurchaseHistoryItem(
                        product.definition.id,
                        DateTime.UtcNow,
                        product.transactionID ?? string.Empty,
                        Application.version,
                        entryData == null ? 0 : entryData.defaultCost,
                        Application.platform.ToString(),
                        storeID);
                    

                    // The transaction receives one delegate that adds the history record and
                    // reports success, and one that removes that same record; if the transaction
                    // returns false, the purchase is reported as not handled.
                    if (gameCore.playerProfile.PurchaseBankItemTransaction(
                            shopItem.BankData, 
                            () =>
                            {
                                persistentData.purchaseHistory.Add(purchaseHistoryItem);
                                return true;
                            },
                            () =>
                            {
                                persistentData.purchaseHistory.Remove(purchaseHistoryItem);
                            }))
                    {
                        // Everything after crediting counts as non-critical: an exception here is
                        // logged as a warning and the purchase still returns true.
                        try
                        {
                            string bankAssetName = string.Empty;

                            // Bucks and coins each send a money event; when both are non-zero, the
                            // business event is tagged Gold because that check runs last.
                            if (shopItem.BankData.bucks != 0)
                            {
                                PersistentCore.instance.Analytics.AddMoneyEvent("FitBucks", shopItem.BankData.bucks, new MoneyInfo("InAppPurchase", product.definition.id), true);
                                bankAssetName = "FitBucks";
                            }

                            if (shopItem.BankData.coins != 0)
                            {
                                PersistentCore.instance.Analytics.AddMoneyEvent("Gold", shopItem.BankData.coins, new MoneyInfo("InAppPurchase", product.definition.id), true);
                                bankAssetName = "Gold";
                            }

                            // A bank item with neither bucks nor coins sends no business event.
                            if (bankAssetName != string.Empty)
                            {
                                PersistentCore.instance.Analytics.BusinessEvent(
                                    product.metadata.isoCurrencyCode,
                                    product.metadata.localizedPrice,
                                    new MoneyInfo(bankAssetName, shopItem.BankData.iapProductId), 
                                    "Shop", 
                                    product.receipt, 
                                    product.transactionID);
                            }

                            if (Advertisements.instance != null)
                            {
                                // Passes the total number of recorded purchases, which already
                                // includes this one.
                                Advertisements.instance.SetupInAppsCount(persistentData.purchaseHistory.Count);
                            }

                            onIAPProcessPurchase?.Invoke(shopItem);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogWarning($"Got exception in post-processing purchase (non-critical part):\n {ex}");
                        }

                        return true; // Indicates that the purchase has been handled correctly.
                    }
                }
                else
                {
                    Debug.LogError($"{nameof(LogicShop)}: Purchase completed. IAP Product ID: {product.definition.id} ({product.transactionID}). " +
                                   "But shopItem don't have IAP properties.");
                }
            }
            else
            {
                Debug.LogError($"{nameof(LogicShop)}: Purchase completed. IAP Product ID: {product.definition.id}. " +
                               $"But can't find shopItem for this product.");
            }

            return false; // Indicates that there were issues processing the receipt.
        }


        #endregion

        #region IShopPurchaseProtocol
        
        /// <summary>
        /// Null when nothing is awaiting confirmation.
        /// </summary>
        BankShopItem IShopPurchaseProtocol<BankShopItem>.itemToBuy => pendingBankItem;
        
        /// <summary>
        /// The callback argument is not used. TryInit may start initialization, but the item is
        /// accepted only when nothing is pending and the manager already reports IsInitialized.
        /// </summary>
        bool IShopPurchaseProtocol<BankShopItem>.InitPreview(BankShopItem item, Action<bool> OnFinishedPreview)
        {
            var iapManager = PersistentCore.instance.iapManager;

            TryInit();

            if (pendingBankItem == null && iapManager != null && iapManager.IsInitialized)
            {
                pendingBankItem = item;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Clears the pending item before requesting, so a second confirm returns false;
        /// IsInitialized is not checked here. Without a pending item or a manager, it still clears
        /// the item and returns false.
        /// </summary>
        bool IShopPurchaseProtocol<BankShopItem>.ConfirmPurchase()
        {
            var iapManager = PersistentCore.instance.iapManager;

            TryInit();
            
            if (pendingBankItem != null && iapManager != null)
            {
                var bankItemToBuy = pendingBankItem;
                pendingBankItem = null;

                return iapManager.InitiatePurchaseRequest(bankItemToBuy.BankData.iapProductId, null);
            }
            else
            {
                pendingBankItem = null;
                return false;
            }
        }

        /// <summary>
        /// Buys by product id without a preview, only while no preview is pending; the request's
        /// result is discarded.
        /// </summary>
        void IShopPurchaseProtocol<BankShopItem>.BuyIAP(string iapProductId)
        {
            var iapManager = PersistentCore.instance.iapManager;

            TryInit();

            if (pendingBankItem == null && iapManager != null && iapManager.IsInitialized)
            {
                iapManager.InitiatePurchaseRequest(iapProductId, null);
            }
        }

        void IShopPurchaseProtocol<BankShopItem>.CancelPurchase()
        {
            pendingBankItem = null;
        }

        /// <summary>
        /// Bank items are never restored this way; the call only logs an error.
        /// </summary>
        void IShopPurchaseProtocol<BankShopItem>.RestoreOwnedItem(BankShopItem item)
        {
            Debug.LogError("IMPOSIBRU : IShopPurchaseProtocol.RestoreOwnedItem you can't call this method.");
        }

        #endregion

        #region IPersistent

        /// <summary>
        /// Key under which the shop data is stored in the save.
        /// </summary>
        string IPersistent.propertyName => "Shop";

        Type IPersistent.propertyType => typeof(PersistentData);

        /// <summary>
        /// Defaults come from ReinitPersistentData, which runs in PreStart and OnPreLoad.
        /// </summary>
        void IPersistent.InitDefaultData() { }

        /// <summary>
        /// Accepts only a PersistentData value; anything else, null included, returns false and
        /// leaves the current data as it is.
        /// </summary>
        bool IPersistent.Deserialize(object obj)
        {
            if (obj is PersistentData)
            {
                persistentData = (PersistentData) obj;
                return true;
            }
            return false;
        }

        object IPersistent.Serialize()
        {
            return persistentData;
        }

        /// <summary>
        /// Clears state before loading, so a load that fails or is skipped starts from empty data.
        /// </summary>
        void IPersistent.OnPreLoad()
        {
            ReinitPersistentData();
        }

        /// <summary>
        /// After a successful load, any collection or promoInfo the save left null is created so
        /// later code needs no null checks; a failed load resets everything.
        /// </summary>
        void IPersistent.OnLoaded(bool success)
        {
            if (!success)
            {
                ReinitPersistentData();
            }
            else
            {
                if (persistentData.promoInfo == null)
                {
                    persistentData.promoInfo = new PromoInfo();
                }

                if (persistentData.purchasedPaints == null)
                {
                    persistentData.purchasedPaints = new List<int>(initialPurchasedItemsCount);
                }

                if (persistentData.purchaseHistory == null)
                {
                    persistentData.purchaseHistory = new List<PurchaseHistoryItem>(initialPurchaseHistoryCount);
                }

                if (persistentData.newItems == null)
                {
                    persistentData.newItems = new List<NewItemType>();
                }

                if (persistentData.timersSportRes == null)
                {
                    persistentData.timersSportRes = new Dictionary<int,TimerFloat>();
                }
            }
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            //////////////////////
            // Restore Timers
            if (persistentData.timersSportRes != null)
            {
                // Each timer is fast-forwarded by the seconds that passed since the save.
                foreach (var timer in persistentData.timersSportRes)
                {
                    timer.Value.FastForward((float)timePassedSinceSave.TotalSeconds);
                }
            }
            
            // A promo that has an id and has been shown keeps counting down offline; otherwise a
            // new promo is looked for at the current level.
            if (persistentData.promoInfo != null &&
                persistentData.promoInfo.promoPurchaseId >= 0 &&
                persistentData.promoInfo.wasShow == true)
            {
                persistentData.promoInfo.promoTimeLeft.FastForward((float) timePassedSinceSave.TotalSeconds);
            }
            else
            {
                DetectNewPromo();
            }

            //////////////////////
            // NewItemsCountUpdated
            NewItemsCountUpdated.Dispatch(persistentData.newItems.Count);
        }

        /// <summary>
        /// When no save was loaded, paint id 0 is recorded as purchased.
        /// </summary>
        void IPersistent.OnLoadSkipped()
        {
            persistentData.purchasedPaints.Add(0);
        }

        #endregion
        
        /// <summary>
        /// Linear search of bank items by product id; returns null when none matches.
        /// </summary>
        public BankShopItem FindShopItemByIAPProductId(string iapProductId)
        {
            var bankShopItems = gameCore.shopUltimate.GetItems<BankShopItem>();
            return bankShopItems.FirstOrDefault(shopItem => shopItem.BankData.iapProductId == iapProductId);
        }
        

        /// <summary>
        /// The current promo offer; an id of -1 means none, and wasShow reads and writes the field
        /// w.
        /// </summary>
        public class PromoInfo
        {
            public int promoPurchaseId;
            public TimerFloat promoTimeLeft;
            bool w;

            public PromoInfo()
            {
                promoPurchaseId = -1;
                promoTimeLeft = new TimerFloat(0);
                wasShow = false;
            }

            public bool wasShow
            {
                get { return w; }
                set { w = value; }
            }
        }

        /// <summary>
        /// Everything the shop saves; timersSportRes maps an int key to a countdown that is
        /// fast-forwarded on each load.
        /// </summary>
        public struct PersistentData
        {
            public List<int> purchasedPaints;   // Список id купленных красок
            public List<PurchaseHistoryItem> purchaseHistory;  // Список id купленных в магазине вещей
            public List<NewItemType> newItems;    // Список предметов, являющихся новыми (для оповещения игрока о новых предметах в магазине)
            public Dictionary<int, TimerFloat> timersSportRes; // timers for sport resources
            public PromoInfo promoInfo;
        }
    }
}
