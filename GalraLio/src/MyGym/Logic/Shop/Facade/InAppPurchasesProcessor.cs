/*
 * Handles real-money shop purchases and keeps a saved purchase history. A purchase is started in
 * two steps: InitPreview holds one pending item, then ConfirmPurchase clears it and asks the store
 * for that item's product id. Between Start and CleanUp this object is registered as the store's
 * purchase processor, and results arrive as a store Product through ProcessInAppPurchase or
 * OnPurchaseFailed. A completed purchase is logged in the history, credited through the player
 * profile, and removed from the history again if crediting fails. The save hooks keep the history
 * list non-null and clear it whenever data is reset or a load fails.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Advertisement;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.IAP;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public class InAppPurchasesProcessor : LogicComponent, IPersistent<PurchasesSaveModel>,
        IShopPurchaseProtocol<InAppItem>, IPurchaseProcessor
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IInAppStore InAppStore { get; set; }

        [Inject]
        public IModalConfirmWindow ModalConfirmWindow { get; set; }

        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }

        /// <summary>
        /// This is the saved model. Reset paths keep it and its history list non-null, except that
        /// Deserialize stores whatever object it is given.
        /// </summary>
        public PurchasesSaveModel persistentData;

        public FakeStoreUIMode FakeStoreUiMode = FakeStoreUIMode.DeveloperUser;

        /// <summary>
        /// Set once by TryInit, so the fake store UI mode is pushed to the store only on the first
        /// preview or confirm.
        /// </summary>
        private bool iapInitialized = false;
        /// <summary>
        /// At most one item can wait for confirmation. InitPreview will not overwrite it, and
        /// ConfirmPurchase and CancelPurchase clear it.
        /// </summary>
        private InAppItem pendingBankItem;
        InAppItem IShopPurchaseProtocol<InAppItem>.ItemToBuy => pendingBankItem;

        protected override void PreStart()
        {
            base.PreStart();
            ReinitPersistentData();
        }

        protected override void Start()
        {
            base.Start();
            // Registers this object with the store. CleanUp removes the registration, so results
            // stop reaching it after teardown.
            InAppStore.PurchaseProcessor = this;
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            InAppStore.PurchaseProcessor = null;
        }

        /// <summary>
        /// Returns the first equipment item in the default shop whose estate matches, or null when
        /// none matches.
        /// </summary>
        public EstateShopItem FindShopItemForEstateType(EstateType estateType)
        {
            var all = ShoppingProvider.DefaultShop.GetItems<EquipShopItem>();
            return all.FirstOrDefault(shopItem => shopItem.Estate == estateType);
        }


        private void TryInit()
        {
            if (!iapInitialized && InAppStore != null)
            {
                InAppStore.SetFakeStoreUiMode(FakeStoreUiMode);
                iapInitialized = true;
            }
        }

        /// <summary>
        /// Reuses an existing history list by clearing it in place. Otherwise it allocates a list
        /// with capacity 32. Either way the history ends up empty.
        /// </summary>
        private void ReinitPersistentData()
        {
            if (persistentData == null)
                persistentData = new PurchasesSaveModel();

            if (persistentData.PurchaseHistory == null)
                persistentData.PurchaseHistory =
                    new System.Collections.Generic.List<PurchaseHistoryItem>(32);
            else
                persistentData.PurchaseHistory.Clear();
        }

        bool IShopPurchaseProtocol<InAppItem>.InitPreview(InAppItem item,
            Action<bool> OnFinishedPreview)
        {
            TryInit();
            // Fails if another item is still pending or the store is missing or not initialized.
            // In that case the caller gets false and nothing is stored.
            if (pendingBankItem == null && InAppStore != null && InAppStore.IsInitialized)
            {
                pendingBankItem = item;
                return true;
            }

            return false;
        }

        bool IShopPurchaseProtocol<InAppItem>.ConfirmPurchase()
        {
            TryInit();

            if (pendingBankItem != null && InAppStore != null)
            {
                // The pending item is cleared before the request is sent, so a new preview can
                // start even while this request is still in flight.
                var item = pendingBankItem;
                pendingBankItem = null;
                return InAppStore.InitiatePurchaseRequest(item.InAppId);
            }

            // With no pending item or no store, this clears the state and reports failure without
            // contacting the store.
            pendingBankItem = null;
            return false;
        }

        void IShopPurchaseProtocol<InAppItem>.CancelPurchase()
        {
            pendingBankItem = null;
        }

        void IShopPurchaseProtocol<InAppItem>.RestoreOwnedItem(InAppItem item)
        {
            Debug.LogError("IMPOSIBRU : IShopPurchaseProtocol.RestoreOwnedItem you can't call this method.");
        }

        /// <summary>
        /// Wipe history
        /// </summary>
        public void InitDefaultData()
        {
            ReinitPersistentData();
        }

        /// <summary>
        /// Takes the loaded model as it is. A null history is repaired later, in OnLoaded.
        /// </summary>
        public bool Deserialize(PurchasesSaveModel obj)
        {
            persistentData = obj;
            return true;
        }

        public PurchasesSaveModel Serialize() => persistentData;
        public Priority LoadPriority => Priority.Simple;
        public void OnPreLoad() => ReinitPersistentData();

        /// <summary>
        /// A failed load wipes the history. A successful load keeps the entries and only supplies
        /// an empty list if none was saved.
        /// </summary>
        public void OnLoaded(bool success)
        {
            if (!success)
                ReinitPersistentData();
            else
            {
                if (persistentData.PurchaseHistory == null)
                    persistentData.PurchaseHistory =
                        new System.Collections.Generic.List<PurchaseHistoryItem>(32);
            }
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
        }

        public void OnLoadSkipped()
        {
        }

        /// <summary>
        /// Matches the store product id against each in-app item's InAppId and returns the first
        /// hit, or null.
        /// </summary>
        public InAppItem FindBankShopItemByIapProductId(string iapProductId)
        {
            return ShoppingProvider.DefaultShop.GetItems<InAppItem>()
                .FirstOrDefault(shopItem => shopItem.InAppId == iapProductId);
        }

        /// <summary>
        /// Returns false for products with no matching shop item and for transactions the player
        /// profile rejects. Returns true once the profile accepts the purchase, even if later
        /// bookkeeping throws.
        /// </summary>
        public async Task<bool> ProcessInAppPurchase(Product product, string storeId)
        {
            var item = FindBankShopItemByIapProductId(product.definition.id);

            Debug.Log(string.Format("LogicShop: Purchase completed. IAP Product ID: {0}, Item: {1} ({2}).",
                product.definition.id,
                item?.Id ?? -1, item?.Name ?? "?"));

            if (item == null)
            {
                Debug.LogError(string.Format("Shop item is null! {0}", product.definition.id));
                return false;
            }

            // collecting data about purchases
            DataTables.instance.iapEntries.TryGetValue(product.definition.id, out IAPEntryData iapEntryData);

            // The price falls back to 0 when no entry exists for the product, and the transaction
            // id falls back to an empty string.
            var newPurchase = new PurchaseHistoryItem(
                productId: product.definition.id,
                time: DateTime.UtcNow,
                transactionId: product.transactionID ?? string.Empty,
                vAvail: Application.version,
                usdPrice: iapEntryData?.defaultCost ?? 0,
                platform: Application.platform.ToString(),
                store: storeId);
            // The entry is added before the profile transaction is awaited. If the profile rejects
            // the purchase, this same entry is removed afterwards, so only accepted purchases stay
            // in the history.
            persistentData.PurchaseHistory.Add(newPurchase);

            var isSuccessfullyProcessed = await PlayerProfile.PurchaseInAppTransactionAsync(item);

            if (isSuccessfullyProcessed)
            {
                try
                {
                    item.OnItemBought(product);
                    // The ad and analytics counters receive the history count, which already
                    // includes this purchase.
                    if (Advertisements.instance != null)
                    {
                        Advertisements.instance.SetupInAppsCount(persistentData.PurchaseHistory.Count);
                        Analytics.SetInAppsCount(persistentData.PurchaseHistory.Count);
                    }

                    ScheduleSave(ScheduledSaveType.SaveOnThisFrame, null);
                }
                catch (Exception ex)
                {
                    Debug.LogWarning(string.Format(
                        "Got exception in post-processing purchase (non-critical part):\n {0}", ex));
                }

                // This call sits outside the try block, so a save is still requested when the item
                // callback or the counter updates throw.
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame, null);

                return true;
            }

            // if purchase failed
            persistentData.PurchaseHistory.Remove(newPurchase);
            return false;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            var item = FindBankShopItemByIapProductId(product.definition.id);

            Debug.Log(
                string.Format("LogicShop: Purchase failed. IAP Product ID: {0}, Item: {1} ({2}), ",
                              product.definition.id,
                              item?.Id ?? -1, item?.Name ?? "?") +
                string.Format("Failure reason: {0}.", failureReason));

            // A user cancellation is only logged. Other failures of a known item also send an
            // analytics event and queue a modal message.
            if (item != null && failureReason != PurchaseFailureReason.UserCancelled)
            {
                Analytics.GameEvent("In-App purchase Failed", "Reason", failureReason.ToString());
                // The localization keys are built from the enum name. For example, PaymentDeclined
                // gives the header key InAppPurchaseFailureReasonPaymentDeclinedHeader and a
                // matching Message key.
                ModalConfirmWindow.QueueModalConfirmMessage(
                    Loc.Get($"InApp{nameof(PurchaseFailureReason)}{failureReason.ToString()}Header"),
                    Loc.Get("InAppPurchaseMessageFormat", item.Name,
                            Loc.Get($"InApp{nameof(PurchaseFailureReason)}{failureReason.ToString()}Message")
                    ), () => { }, Loc.Get("idClose"), cancelBtnText: "Cancel");
            }
        }
    }
}
