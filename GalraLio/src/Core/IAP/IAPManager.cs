/*
 * Wraps Unity Purchasing for the Google Play store: Init builds the product catalog from the
 * active entries and starts initialization, and the IStoreListener callbacks then drive the
 * purchase flow. A completed purchase is checked locally with CrossPlatformValidator and then sent
 * to the game's server for verification. After that it goes either to onProcessPurchase or
 * onPurchaseFailed, or, when the needed handler is not attached yet, into delayedPurchases, which
 * Update drains later. Purchases stay pending with the store until onProcessPurchase returns true,
 * and only then is ConfirmPendingPurchase called. Requests made before OnInitialized log an error
 * and return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Core.Network;
using Core.Network.Core;
using View.UI;
using UnityEngine.Purchasing.Security;

namespace Core.IAP
{
    public class IAPManager : IStoreListener
    {
        /// <summary>
        /// Init only proceeds from Uninitialized, so after Failed or Pending another Init call does
        /// nothing.
        /// </summary>
        public enum InitializationState
        {
            Uninitialized,
            Pending,
            Initialized,
            Failed
        }

        /// <summary>
        /// Records a purchase outcome that arrived while no handler was attached; failureReason has
        /// meaning only when success is false.
        /// </summary>
        private struct DelayedPurchaseInfo
        {
            public Product product;
            public bool success;
            public PurchaseFailureReason failureReason;

            public DelayedPurchaseInfo(Product product, bool success,
                PurchaseFailureReason failureReason = PurchaseFailureReason.Unknown)
            {
                this.product = product;
                this.success = success;
                this.failureReason = failureReason;
            }
        }

        /// <summary>
        /// Called for store failures, for local validation failures and for online verification
        /// that was rejected.
        /// </summary>
        public event PurchaseFailedEvent onPurchaseFailed;
        /// <summary>
        /// Its bool result decides confirmation: true leads to ConfirmPendingPurchase, and false
        /// leaves the transaction pending with the store.
        /// </summary>
        public event ProcessPurchaseEvent onProcessPurchase;

        public InitializationState initializationState { get; private set; }

        public InitializationFailureReason initializationFailureReason { get; private set; }

        private IDictionary<string, Data.IAP.IAPEntryData> iapEntries;
        private IStoreController controller;
        private IExtensionProvider extensions;
        private string storeID;
        /// <summary>
        /// Invoked at most once, because both listener callbacks clear it before calling it.
        /// </summary>
        private System.Action<bool, InitializationFailureReason?> initializationCallback;
        
        /// <summary>
        /// Filled by the listener and online-verification paths when a handler is missing, and
        /// emptied only by Update.
        /// </summary>
        private List<DelayedPurchaseInfo> delayedPurchases = new List<DelayedPurchaseInfo>(4);

        public IAPManager(IDictionary<string, Data.IAP.IAPEntryData> iapEntries)
        {
            this.iapEntries = iapEntries;

            // Used as the store key in the product IDs, in the receipt dump file name, and as the
            // store argument given to onProcessPurchase.
            this.storeID = "GooglePlay";
        }

        public void Init(string googlePlayPublicKey, FakeStoreUIMode fakeStoreUIMode = FakeStoreUIMode.Default,
            System.Action<bool, InitializationFailureReason?> initializationCallback = null)
        {
            // A repeat call returns without invoking its callback, so a caller waiting on that
            // callback is never notified.
            if (this.initializationState != InitializationState.Uninitialized)
            {
                return;
            }

            if (this.storeID == null)
            {
                Debug.LogWarningFormat("Unsupported Platform of Store: {0}", Application.platform);
                initializationCallback?.Invoke(false, InitializationFailureReason.PurchasingUnavailable);
                return;
            }

            // Stored before UnityPurchasing.Initialize so that OnInitialized or OnInitializeFailed
            // can report back to it.
            this.initializationCallback = initializationCallback;

            var module = StandardPurchasingModule.Instance();

            var builder = ConfigurationBuilder.Instance(module);

            var googlePlayConfiguration = builder.Configure<IGooglePlayConfiguration>();
            if (googlePlayConfiguration != null)
            {
                googlePlayConfiguration.SetPublicKey(googlePlayPublicKey);
            }

            // Only active entries are registered; each dictionary key becomes the product id,
            // mapped to its marketId for this store. A null dictionary gives an empty catalog.
            if (this.iapEntries != null)
            {
                foreach (var entry in this.iapEntries)
                {
                    if (entry.Value.active)
                    {
                        builder.AddProduct(entry.Key, entry.Value.productType,
                            new IDs()
                            {
                                {entry.Value.marketId, storeID}
                            }
                        );
                    }
                }
            }

            // Set before Initialize so that any Init call made while the store is still starting
            // up is ignored.
            this.initializationState = InitializationState.Pending;

            Debug.Log("IAP going to initialize...");
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Must be called regularly (for example once per frame) to deliver queued outcomes.
        /// Nothing is drained until both handlers are attached, even if the queue holds only one
        /// kind of outcome.
        /// </summary>
        public void Update()
        {
            if (this.initializationState != InitializationState.Initialized)
            {
                return;
            }

            if (this.delayedPurchases.Count <= 0)
            {
                return;
            }

            if (this.onPurchaseFailed == null || this.onProcessPurchase == null)
            {
                return;
            }

            // Copying and clearing before invoking lets handlers trigger calls that add new
            // entries without changing the collection being iterated; such new entries wait for
            // the next Update.
            var delayedPurchases = this.delayedPurchases.ToArray();
            this.delayedPurchases.Clear();

            foreach (var delayedPurchase in delayedPurchases)
            {
                if (delayedPurchase.success)
                {
                    // Mirrors the OK branch of ValidatePurchaseOnline: confirmation happens only
                    // when the handler accepts the purchase.
                    if (this.onProcessPurchase(delayedPurchase.product, this.storeID))
                    {
                        this.controller.ConfirmPendingPurchase(delayedPurchase.product);
                    }
                }
                else
                {
                    this.onPurchaseFailed(delayedPurchase.product, delayedPurchase.failureReason);
                }
            }
        }

        public bool InitializeRestoreProductsRequest(System.Action<bool> callback)
        {
            if (this.initializationState != InitializationState.Initialized)
            {
                Debug.LogErrorFormat("Wrong initialization state {0} ({1}).", this.initializationState,
                    this.initializationFailureReason);

                return false;
            }

            return false;
        }

        /// <summary>
        /// A true result only means the request reached the store controller; the outcome arrives
        /// later through ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public bool InitiatePurchaseRequest(string iapProductId, string payload = null)
        {
            if (this.initializationState != InitializationState.Initialized)
            {
                Debug.LogErrorFormat("Wrong initialization state {0} ({1}).", this.initializationState,
                    this.initializationFailureReason);

                return false;
            }

            if (payload != null)
            {
                controller.InitiatePurchase(iapProductId, payload);
            }
            else
            {
                controller.InitiatePurchase(iapProductId);
            }

            return true;
        }

        /// <summary>
        /// Lets game code confirm a purchase left pending, for example after onProcessPurchase
        /// returned false. Returns false when not initialized or when the id is not in the store's
        /// catalog.
        /// </summary>
        public bool ConfirmPendingPurchase(string iapProductId)
        {
            if (this.initializationState != InitializationState.Initialized)
            {
                Debug.LogErrorFormat("Wrong initialization state {0} ({1}).", this.initializationState,
                    this.initializationFailureReason);

                return false;
            }

            var product = this.controller.products.WithID(iapProductId);

            if (product == null)
            {
                return false;
            }

            this.controller.ConfirmPendingPurchase(product);

            return true;
        }

        /// <summary>
        /// Prefers live store metadata, with availability = entry.active &amp;&amp;
        /// availableToPurchase. Without an initialized store or a matching store product, it builds
        /// placeholder USD metadata from defaultCost, with availability = entry.active. Example: a
        /// defaultCost of 4.99 gives a price string of "$ 4.99" and "?" for the title and
        /// description.
        /// </summary>
        public bool GetProductInfo(string iapProductId, out ProductInfo productInfo)
        {
            if (this.iapEntries != null && this.iapEntries.TryGetValue(iapProductId, out var entry))
            {
                if (this.initializationState == InitializationState.Initialized && this.controller != null)
                {
                    var product = this.controller.products.WithID(iapProductId);
                    if (product != null)
                    {
                        productInfo = new ProductInfo(iapProductId, entry.productType,
                            entry.active && product.availableToPurchase, product.metadata);
                        return true;
                    }
                }
                string localPrice = string.Format("$ {0}", entry.defaultCost);
                productInfo = new ProductInfo(iapProductId, entry.productType,
                    entry.active,
                    new ProductMetadata(localPrice, "?", "?", "USD", entry.defaultCost));
                return true;
            }

            // Only ids in iapEntries are known, including inactive ones; any other id logs an
            // error and yields a default ProductInfo.
            Debug.LogErrorFormat("IAP with Product ID '{0}' not found.", iapProductId);

            productInfo = default(ProductInfo);
            return false;
        }

        private struct ReceiptData
        {
            public string Store;
            public string TransactionID;
            public string Payload;
            
            public ReceiptData(string Store, string TransactionID, string Payload)
            {
                this.Store = Store;
                this.TransactionID = TransactionID;
                this.Payload = Payload;
            }
        }

        #region Interface implementations

        /// <summary>
        /// Keeps the controller and extensions for later requests; the callback is cleared before
        /// it is invoked, so a reentrant call cannot fire it twice.
        /// </summary>
        void IStoreListener.OnInitialized(IStoreController controller,
            IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;

            this.initializationState = InitializationState.Initialized;

            Debug.Log("Initialized.");

            if (this.initializationCallback != null)
            {
                var callback = this.initializationCallback;
                this.initializationCallback = null;
                callback(true, null);
            }
        }

        /// <summary>
        /// The stored reason is reported in the error logs of every later request that finds the
        /// manager uninitialized.
        /// </summary>
        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            this.initializationState = InitializationState.Failed;
            this.initializationFailureReason = error;

            Debug.LogWarningFormat("Failed to initialize: {0}.", error);

            if (this.initializationCallback != null)
            {
                var callback = this.initializationCallback;
                this.initializationCallback = null;
                callback(false, error);
            }
        }

        /// <summary>
        /// A user cancellation is logged at info level and any other reason as a warning; both
        /// reach onPurchaseFailed or are queued for Update.
        /// </summary>
        void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            if (failureReason == PurchaseFailureReason.UserCancelled)
            {
                Debug.LogFormat("Purchase failed. Product id: {0}, Failure reason: {1}.", product.definition.id,
                    failureReason);
            }
            else
            {
                Debug.LogWarningFormat("Purchase failed. Product id: {0}, Failure reason: {1}.", product.definition.id,
                    failureReason);
            }

            if (this.onPurchaseFailed != null)
            {
                this.onPurchaseFailed(product, failureReason);
            }
            else
            {
                this.delayedPurchases.Add(new DelayedPurchaseInfo(product, false, failureReason));
            }
        }

        /// <summary>
        /// Returns Complete only when local validation fails, so the store closes the transaction
        /// and onPurchaseFailed receives SignatureInvalid. Every other path returns Pending and
        /// waits for online verification and handler approval before confirming.
        /// </summary>
        PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs eventArgs)
        {
            
                Debug.LogFormat("Purchase completed. Product id: {0}.", eventArgs.purchasedProduct.definition.id);
                var product = eventArgs.purchasedProduct;
                {
                    //Store Receipt
                    if (!Application.isEditor
                        && CoreDebugHacks.iapDumpProductReceipt)
                    {
                        // Debug-only receipt dump. Example: transaction "GPA.1234-5678-9012-34567"
                        // is cut to its first 15 characters, giving
                        // Receipt_GooglePlay_GPA.1234-5678-9.json in persistentDataPath. Any I/O
                        // error is swallowed so that dumping never affects the purchase.
                        try
                        {
                            using (StreamWriter sw = File.CreateText(string.Format("{0}{1}Receipt_{2}_{3}.json", 
                                Application.persistentDataPath, Path.DirectorySeparatorChar, 
                                this.storeID,
                                product.transactionID
                                    .Substring(0, Math.Min(product.transactionID.Length, 15)))))
                            {
                                sw.Write(product.receipt);
                            }
                        }
                        catch (Exception)
                        {
                            //..skip error
                        }
                    }

                    // While this stays null, both validation steps use product.receipt; a non-null
                    // string would replace the receipt in both.
                    string debugReceipt =  null;

                    if (!ValidatePurchaseLocal(product, debugReceipt))
                    {
                        Debug.LogErrorFormat(
                            "Can't perform local validation of In-App purchase for product id: '{0}'.",
                            product.definition.storeSpecificId);

                        if (this.onPurchaseFailed != null)
                        {
                            this.onPurchaseFailed(product,
                                PurchaseFailureReason.SignatureInvalid);
                        }
                        else
                        {
                            this.delayedPurchases.Add(new DelayedPurchaseInfo(product, false,
                                PurchaseFailureReason.SignatureInvalid));
                        }

                        return PurchaseProcessingResult.Complete;
                    }

                    // Under the debug flag, a modal lets a tester choose to send the receipt.
                    // "Leave" runs an empty action, so the purchase simply stays unconfirmed.
                    if (CoreDebugHacks.iapConfirmReceiptValidation)
                    {
                        PersistentCore.instance.QueueModalConfirmMessage("Online Receipt validation Debug",
                            string.Format("Send receipt for product purchase '{0}' for online validation or leave product in pending state?",
                            product.definition.storeSpecificId),
                            () => ValidatePurchaseOnline(product, debugReceipt),
                            "Send",
                            () => { },
                            "Leave",
                            ModalConfirmWindow.IconType.Default);
                    }
                    else
                    {
                        ValidatePurchaseOnline(product, debugReceipt);
                    }

                    // Pending is returned even though online verification may complete later or
                    // never; confirmation happens only through ConfirmPendingPurchase.
                    return PurchaseProcessingResult.Pending;
                }
        }

        #endregion

        /// <summary>
        /// Always passes in the editor. Elsewhere, passes only when the validator, built from the
        /// bundled GooglePlayTangle and AppleTangle data and the app identifier, returns at least
        /// one receipt without throwing. Any exception is logged and yields false.
        /// </summary>
        private bool ValidatePurchaseLocal(Product product, string debugReceipt)
        {
            if (Application.isEditor) 
                return true;

            var foundMatch = false;
            try
            {
                var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(),
                    Application.identifier);

                // On Google Play, result has a single product ID.
                // On Apple, the receipt contains multiple products.
                var result = validator.Validate(debugReceipt == null ? product.receipt : debugReceipt);

                // For informational purposes, we list the receipt(s)
                if (result != null && result.Length > 0)
                {
                    Debug.Log("Receipt is valid. Contents:");
                    
                    foreach (var productReceipt in result)
                    {
                        Debug.LogFormat(
                            "Product ID: {0}, Purchase data: '{1}', Transaction ID: '{2}'.",
                            productReceipt.productID,
                            productReceipt.purchaseDate,
                            productReceipt.transactionID);

                        foundMatch = true;
                    }
                }
            }
            catch (IAPSecurityException ex)
            {
                // If the validator throws IAPSecurityException, the data was tampered.

                Debug.LogErrorFormat("Cannot validate receipt for Product ID: {0}. Exception: {1}.",
                    product.definition.storeSpecificId, ex);
            }
            catch (Exception ex)
            {
                // Other exceptions encountered when attempting to load the bundled google tanalog file, etc.

                Debug.LogErrorFormat(
                    "Got unexpected exception while trying to parse receipt for Product ID: {0}. Exception: {1}.",
                    product.definition.storeSpecificId, ex);
            }

            return foundMatch;
        }

        /// <summary>
        /// Sends the receipt through the network controller, and the status callback decides the
        /// outcome. OK processes or queues the purchase. VerificationFailed reports
        /// SignatureInvalid but leaves the purchase pending. Any other status is only logged, with
        /// no handler call and no queue entry.
        /// </summary>
        private void ValidatePurchaseOnline(Product product, string debugReceipt)
        {
            PersistentCore.instance.networkController.PurchaseVerification(debugReceipt == null ? product.receipt : debugReceipt,
                (status) =>
                {
                    switch (status)
                    {
                        case PurchaseVerificationStatus.OK:
                        {
                            // Queued as a success when no handler is attached; Update later runs
                            // the same accept-then-confirm step.
                            if (this.onProcessPurchase != null)
                            {
                                if (this.onProcessPurchase(product, this.storeID))
                                {
                                    this.controller.ConfirmPendingPurchase(product);
                                }
                            }
                            else
                            {
                                this.delayedPurchases.Add(
                                    new DelayedPurchaseInfo(product, true));
                            }
                        }
                            break;
                        case PurchaseVerificationStatus.VerificationFailed:
                            Debug.LogWarningFormat(
                                "Online purchase verification failed, purchase will be left in 'pending' state. " +
                                "Product id: {0}.",
                                product.definition.id);

                            // Unlike a local validation failure, the store transaction is not
                            // completed here, so it remains pending.
                            if (this.onPurchaseFailed != null)
                            {
                                this.onPurchaseFailed(product,
                                    PurchaseFailureReason.SignatureInvalid);
                            }
                            else
                            {
                                this.delayedPurchases.Add(new DelayedPurchaseInfo(product, false,
                                    PurchaseFailureReason.SignatureInvalid));
                            }
                            break;
                        // Statuses other than OK and VerificationFailed produce only a log, so the
                        // caller gets no notification for this purchase.
                        default:
                            Debug.LogWarningFormat(
                                "Cannot perform online purchase verification, purchase will be left in 'pending' state. " +
                                "Product id: {0}, Result: {1}.",
                                product.definition.id,
                                status);
                            break;
                    }
                });
        }
    }
}
