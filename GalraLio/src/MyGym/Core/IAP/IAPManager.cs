/*
 * Wraps Unity IAP setup and the purchase flow around a table of product entries keyed by product
 * id. Init registers the active entries and starts UnityPurchasing, whose results come back
 * through the IStoreListener methods. ProcessPurchase runs a subclass receipt hook, then local
 * validation, then online validation that is not awaited, and returns Pending so the store holds
 * the transaction. Outcomes go straight to the onProcessPurchase or onPurchaseFailed subscribers
 * when they exist; otherwise they wait in delayedPurchases until Update flushes them. A purchase
 * is confirmed with the store controller only when a success handler returns true.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Data.IAP;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace GalraLio.MyGym.Core.IAP
{
    public abstract class IAPManager : IStoreListener
    {
        /// <summary>
        /// Init moves the state from Uninitialized to Pending, and the store callbacks then set
        /// Initialized or Failed. No shown path returns the state to Uninitialized after Pending.
        /// </summary>
        private enum InitializationState
        {
            Uninitialized,
            Pending,
            Initialized,
            Failed
        }

        /// <summary>
        /// The entries may be null, in which case no products are registered and GetProductInfo
        /// finds no id.
        /// </summary>
        public IAPManager(IDictionary<string, IAPEntryData> iapEntries)
        {
            this.iapEntries = iapEntries;
        }

        [Inject]
        public IServerApi ServerApi { get; set; }

        public bool IsInitialized
        {
            get
            {
                return initializationState == InitializationState.Initialized;
            }
        }

        /// <summary>
        /// Used as the store key for every product's market id and passed to success handlers. An
        /// override that returns null makes Init report PurchasingUnavailable.
        /// </summary>
        protected virtual string StoreName
        {
            get
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// A null backing field means no subscriber, which is what makes results get queued instead
        /// of dispatched.
        /// </summary>
        private PurchaseFailedEvent purchaseFailedHandlers;
        private ProcessPurchaseEvent processPurchaseHandlers;

        /// <summary>
        /// Each accessor reads the current list, builds a combined or reduced list, and swaps it in
        /// only if the field has not changed meanwhile; otherwise it retries. This keeps concurrent
        /// subscribe and unsubscribe calls from losing each other's change.
        /// </summary>
        public event PurchaseFailedEvent onPurchaseFailed
        {
            add
            {
                PurchaseFailedEvent purchaseFailedEvent = purchaseFailedHandlers;
                PurchaseFailedEvent purchaseFailedEvent2;
                do
                {
                    purchaseFailedEvent2 = purchaseFailedEvent;
                    purchaseFailedEvent = System.Threading.Interlocked.CompareExchange<PurchaseFailedEvent>(ref purchaseFailedHandlers, (PurchaseFailedEvent)Delegate.Combine(purchaseFailedEvent2, value), purchaseFailedEvent);
                }
                while ((object)purchaseFailedEvent != purchaseFailedEvent2);
            }
            remove
            {
                PurchaseFailedEvent purchaseFailedEvent = purchaseFailedHandlers;
                PurchaseFailedEvent purchaseFailedEvent2;
                do
                {
                    purchaseFailedEvent2 = purchaseFailedEvent;
                    purchaseFailedEvent = System.Threading.Interlocked.CompareExchange<PurchaseFailedEvent>(ref purchaseFailedHandlers, (PurchaseFailedEvent)Delegate.Remove(purchaseFailedEvent2, value), purchaseFailedEvent);
                }
                while ((object)purchaseFailedEvent != purchaseFailedEvent2);
            }
        }

        /// <summary>
        /// Same retry pattern. The handler's bool return decides whether the purchase gets
        /// confirmed with the store.
        /// </summary>
        public event ProcessPurchaseEvent onProcessPurchase
        {
            add
            {
                ProcessPurchaseEvent processPurchaseEvent = processPurchaseHandlers;
                ProcessPurchaseEvent processPurchaseEvent2;
                do
                {
                    processPurchaseEvent2 = processPurchaseEvent;
                    processPurchaseEvent = System.Threading.Interlocked.CompareExchange<ProcessPurchaseEvent>(ref processPurchaseHandlers, (ProcessPurchaseEvent)Delegate.Combine(processPurchaseEvent2, value), processPurchaseEvent);
                }
                while ((object)processPurchaseEvent != processPurchaseEvent2);
            }
            remove
            {
                ProcessPurchaseEvent processPurchaseEvent = processPurchaseHandlers;
                ProcessPurchaseEvent processPurchaseEvent2;
                do
                {
                    processPurchaseEvent2 = processPurchaseEvent;
                    processPurchaseEvent = System.Threading.Interlocked.CompareExchange<ProcessPurchaseEvent>(ref processPurchaseHandlers, (ProcessPurchaseEvent)Delegate.Remove(processPurchaseEvent2, value), processPurchaseEvent);
                }
                while ((object)processPurchaseEvent != processPurchaseEvent2);
            }
        }

        /// <summary>
        /// Runs only from Uninitialized, so calls made while Pending or after completion are
        /// ignored and their callbacks never fire. The two early-failure paths report (false,
        /// PurchasingUnavailable) without changing the state, so a later Init can try again.
        /// </summary>
        public void Init(Action<bool, InitializationFailureReason?> initializationCallback = null)
        {
            if (initializationState != InitializationState.Uninitialized)
            {
                return;
            }
            if (StoreName == null)
            {
                Debug.LogWarningFormat(string.Format("Unsupported Platform of Store: {0}", Application.platform));
                if (initializationCallback != null)
                {
                    initializationCallback(false, InitializationFailureReason.PurchasingUnavailable);
                }
                return;
            }
            this.initializationCallback = initializationCallback;
            StandardPurchasingModule standardPurchasingModule = StandardPurchasingModule.Instance();
            ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(standardPurchasingModule, new IPurchasingModule[0]);
            bool flag = TryConfigurePlatformSpecific(configurationBuilder);
            if (!flag)
            {
                if (initializationCallback != null)
                {
                    initializationCallback(false, InitializationFailureReason.PurchasingUnavailable);
                }
                return;
            }
            AddProductsTo(configurationBuilder);
            // The state becomes Pending before the asynchronous Initialize call, so a second Init
            // during initialization returns at once.
            initializationState = InitializationState.Pending;
            Debug.Log("IAP going to initialize...");
            UnityPurchasing.Initialize(this, configurationBuilder);
        }

        /// <summary>
        /// Calls to this method are compiled away unless the DEBUG symbol is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void SetFakeStoreUiMode(FakeStoreUIMode fakeStoreUiMode = FakeStoreUIMode.Default)
        {
            StandardPurchasingModule standardPurchasingModule = StandardPurchasingModule.Instance();
            standardPurchasingModule.useFakeStoreUIMode = fakeStoreUiMode;
        }

        /// <summary>
        /// Only active entries are registered, each mapping its marketId to StoreName. Inactive ids
        /// are therefore unknown to the controller, and GetProductInfo falls back to default data
        /// for them.
        /// </summary>
        private void AddProductsTo(ConfigurationBuilder builder)
        {
            if (iapEntries == null)
            {
                return;
            }
            foreach (KeyValuePair<string, IAPEntryData> keyValuePair in iapEntries)
            {
                if (keyValuePair.Value.active)
                {
                    builder.AddProduct(keyValuePair.Key, keyValuePair.Value.productType, new IDs
                    {
                        {
                            keyValuePair.Value.marketId,
                            new string[]
                            {
                                StoreName
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Returning false stops Init before any products are added and reports
        /// PurchasingUnavailable.
        /// </summary>
        protected virtual bool TryConfigurePlatformSpecific(ConfigurationBuilder builder)
        {
            return true;
        }

        /// <summary>
        /// This must be called repeatedly to drain the queue. It waits until initialization has
        /// finished and both handler lists are non-null, even if the queue holds only one kind of
        /// result. The queue is copied and cleared before handlers run, so entries a handler adds
        /// are kept for a later pass rather than processed now. A success whose handler returns
        /// false is neither confirmed nor requeued.
        /// </summary>
        public void Update()
        {
            if (initializationState == InitializationState.Initialized && delayedPurchases.Count > 0 && purchaseFailedHandlers != null && processPurchaseHandlers != null)
            {
                IAPManager.DelayedPurchaseInfo[] array = delayedPurchases.ToArray();
                delayedPurchases.Clear();
                foreach (IAPManager.DelayedPurchaseInfo delayedPurchaseInfo in array)
                {
                    if (delayedPurchaseInfo.success)
                    {
                        bool flag = processPurchaseHandlers(delayedPurchaseInfo.product, StoreName);
                        if (flag)
                        {
                            controller.ConfirmPendingPurchase(delayedPurchaseInfo.product);
                        }
                    }
                    else
                    {
                        purchaseFailedHandlers(delayedPurchaseInfo.product, delayedPurchaseInfo.failureReason);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without contacting the store unless initialization has finished. A true
        /// result only means the request was handed to the controller; the outcome arrives through
        /// the events. A null payload is sent as an empty string.
        /// </summary>
        public bool InitiatePurchaseRequest(string iapProductId, string payload = null)
        {
            if (!IsInitialized)
            {
                Debug.LogError(string.Format("Wrong initialization state {0} ({1}).", initializationState, initializationFailureReason));
                return false;
            }
            controller.InitiatePurchase(iapProductId, payload ?? string.Empty);
            return true;
        }

        /// <summary>
        /// Returns false only when the id is missing from the entries. Once initialized, and if the
        /// store knows the id, it combines live metadata with the entry's active flag and the
        /// store's availability. Otherwise it builds placeholder metadata from defaultCost. For
        /// example, 4.99 gives the price string "$ 4.99", currency "USD", and "?" for title and
        /// description.
        /// </summary>
        public bool GetProductInfo(string iapProductId, out ProductInfo productInfo)
        {
            IAPEntryData iapentryData;
            if (iapEntries != null && iapEntries.TryGetValue(iapProductId, out iapentryData))
            {
                Product product;
                if (initializationState == InitializationState.Initialized && controller != null && (product = controller.products.WithID(iapProductId)) != null)
                {
                    productInfo = new ProductInfo(iapProductId, iapentryData.productType, iapentryData.active && product.availableToPurchase, product.metadata);
                    return true;
                }
                string text = string.Format("$ {0}", iapentryData.defaultCost);
                productInfo = new ProductInfo(iapProductId, iapentryData.productType, iapentryData.active, new ProductMetadata(text, "?", "?", "USD", iapentryData.defaultCost));
                return true;
            }
            else
            {
                Debug.LogErrorFormat("IAP with Product ID '{0}' not found.", new object[]
                {
                    iapProductId
                });
                productInfo = default(ProductInfo);
                return false;
            }
        }

        /// <summary>
        /// The controller is stored before the state becomes Initialized, and the init callback
        /// runs last, so the callback can already start purchases. An override must call this base
        /// method or the controller stays null.
        /// </summary>
        public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            initializationState = InitializationState.Initialized;
            Debug.Log("IAP Initialized.");
            CallInitCallback();
        }

        /// <summary>
        /// Failed is final for Init; InitiatePurchaseRequest later logs the stored reason.
        /// </summary>
        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            initializationState = InitializationState.Failed;
            initializationFailureReason = error;
            Debug.LogWarningFormat("Failed to initialize: {0}.", new object[]
            {
                error
            });
            CallInitCallback();
        }

        /// <summary>
        /// User cancellations are logged at info level and other reasons as warnings. Both then go
        /// to the handlers or the queue.
        /// </summary>
        void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            if (failureReason == PurchaseFailureReason.UserCancelled)
            {
                Debug.Log(string.Format("Purchase failed. Product id: {0}, Failure reason: {1}.", product.definition.id, failureReason));
            }
            else
            {
                Debug.LogWarning(string.Format("Purchase failed. Product id: {0}, Failure reason: {1}.", product.definition.id, failureReason));
            }
            DispatchOrDelayPurchaseFailure(product, failureReason);
        }

        /// <summary>
        /// If the debug-receipt hook returns false, the failure reaches current subscribers only
        /// (it is never queued), and Complete tells the store to drop the transaction. A local
        /// validation failure is dispatched or queued and also returns Complete. Otherwise online
        /// validation starts without being awaited and Pending is returned; confirmation happens
        /// later through ConfirmPendingPurchase.
        /// </summary>
        PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs eventArgs)
        {
            Debug.LogFormat(string.Format("Purchase completed. Product id: {0}.", eventArgs.purchasedProduct.definition.id), new object[0]);
            Product purchasedProduct = eventArgs.purchasedProduct;
            DumpProductReceipt(purchasedProduct);
            string receipt = purchasedProduct.receipt;
            string id = purchasedProduct.definition.id;
            bool flag = TryUseDebugReceipt(ref receipt);
            if (!flag)
            {
                if (purchaseFailedHandlers != null)
                {
                    purchaseFailedHandlers(purchasedProduct, PurchaseFailureReason.SignatureInvalid);
                }
                return PurchaseProcessingResult.Complete;
            }
            bool flag2 = ValidatePurchaseLocal(receipt, id);
            if (!flag2)
            {
                Debug.LogError(string.Format("Can't perform local validation of In-App purchase for product id: '{0}'.", purchasedProduct.definition.storeSpecificId));
                DispatchOrDelayPurchaseFailure(purchasedProduct, PurchaseFailureReason.SignatureInvalid);
                return PurchaseProcessingResult.Complete;
            }
            Task task = ValidatePurchaseOnline(receipt, id, purchasedProduct);
            return PurchaseProcessingResult.Pending;
        }

        protected abstract bool TryUseDebugReceipt(ref string receipt);

        protected abstract void DumpProductReceipt(Product product);

        /// <summary>
        /// The field is cleared before invoking, so the callback runs at most once even if it calls
        /// back into this class.
        /// </summary>
        private void CallInitCallback()
        {
            if (initializationCallback != null)
            {
                Action<bool, InitializationFailureReason?> action = initializationCallback;
                initializationCallback = null;
                action(true, default(InitializationFailureReason?));
            }
        }

        /// <summary>
        /// An OK status dispatches success. VerificationFailed dispatches a SignatureInvalid
        /// failure. Any other status is only logged, so the transaction stays pending with the
        /// store and no event is raised.
        /// </summary>
        protected async Task SendVerificationRequest(string receipt, Product product)
        {
            PurchaseVerificationStatus purchaseVerificationStatus = await ServerApi.PurchaseVerificationAsync(receipt);
            PurchaseVerificationStatus purchaseVerificationStatus2 = purchaseVerificationStatus;
            if (purchaseVerificationStatus2 != PurchaseVerificationStatus.OK)
            {
                if (purchaseVerificationStatus2 != PurchaseVerificationStatus.VerificationFailed)
                {
                    Debug.LogWarningFormat("Cannot perform online purchase verification, purchase will be left in 'pending' state. Product id: {0}, Result: {1}.", new object[]
                    {
                        product.definition.id,
                        purchaseVerificationStatus
                    });
                }
                else
                {
                    Debug.LogWarningFormat("Online purchase verification failed, purchase will be left in 'pending' state. Product id: {0}.", new object[]
                    {
                        product.definition.id
                    });
                    DispatchOrDelayPurchaseFailure(product, PurchaseFailureReason.SignatureInvalid);
                }
            }
            else
            {
                DispatchOrDelayPurchaseSuccess(product);
            }
        }

        protected abstract Task ValidatePurchaseOnline(string receipt, string id, Product product);

        protected abstract bool ValidatePurchaseLocal(string receipt, string id);

        /// <summary>
        /// Delivers the failure to current subscribers or queues it for Update.
        /// </summary>
        private void DispatchOrDelayPurchaseFailure(Product product, PurchaseFailureReason failureReason)
        {
            if (purchaseFailedHandlers != null)
            {
                purchaseFailedHandlers(product, failureReason);
                return;
            }
            AddDelayedPurchase(product, failureReason);
        }

        /// <summary>
        /// Lets subclasses queue a failure directly, skipping immediate dispatch; Update delivers
        /// it later.
        /// </summary>
        protected void AddDelayedPurchase(Product product, PurchaseFailureReason failureReason)
        {
            delayedPurchases.Add(new IAPManager.DelayedPurchaseInfo(product, false, failureReason));
        }

        /// <summary>
        /// Queues a success for Update even when handlers are already subscribed.
        /// </summary>
        protected void AddDelayedPurchase(Product product)
        {
            delayedPurchases.Add(new IAPManager.DelayedPurchaseInfo(product, true, PurchaseFailureReason.Unknown));
        }

        /// <summary>
        /// When a handler exists but returns false, the purchase is neither confirmed nor queued,
        /// so it remains pending with the store.
        /// </summary>
        private void DispatchOrDelayPurchaseSuccess(Product product)
        {
            if (processPurchaseHandlers != null)
            {
                bool flag = processPurchaseHandlers(product, StoreName);
                if (flag)
                {
                    controller.ConfirmPendingPurchase(product);
                    return;
                }
            }
            else
            {
                delayedPurchases.Add(new IAPManager.DelayedPurchaseInfo(product, true, PurchaseFailureReason.Unknown));
            }
        }

        /// <summary>
        /// The default value is Uninitialized.
        /// </summary>
        private InitializationState initializationState;

        /// <summary>
        /// Set only by OnInitializeFailed.
        /// </summary>
        private InitializationFailureReason initializationFailureReason;

        private Action<bool, InitializationFailureReason?> initializationCallback;

        /// <summary>
        /// Holds outcomes that arrived with no subscriber, in arrival order. The initial capacity
        /// is 4.
        /// </summary>
        private readonly List<IAPManager.DelayedPurchaseInfo> delayedPurchases = new List<IAPManager.DelayedPurchaseInfo>(4);

        private readonly IDictionary<string, IAPEntryData> iapEntries;

        /// <summary>
        /// Null until OnInitialized runs.
        /// </summary>
        private IStoreController controller;

        /// <summary>
        /// When success is true the entry goes to the process handler. failureReason matters only
        /// when success is false.
        /// </summary>
        private struct DelayedPurchaseInfo
        {
            public DelayedPurchaseInfo(Product product, bool success, PurchaseFailureReason failureReason = PurchaseFailureReason.Unknown)
            {
                this.product = product;
                this.success = success;
                this.failureReason = failureReason;
            }

            public readonly Product product;

            public readonly bool success;

            public readonly PurchaseFailureReason failureReason;
        }
    }
}
