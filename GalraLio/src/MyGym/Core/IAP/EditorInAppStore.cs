using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace GalraLio.MyGym.Core.IAP
{
    /// <summary>
    /// The in-app store of the editor platform: the products of the iap table, bought through the
    /// purchasing module the editor has. A bought product goes to the purchase processor and is
    /// confirmed to the store once the game has processed it; while no processor is set (before
    /// the game scene runs) it waits in PendingProducts.
    /// </summary>
    public class EditorInAppStore : IAPManager, IIapStore
    {
        private readonly List<Product> pendingProducts = new List<Product>();
        private IStoreController controller;

        public EditorInAppStore() : base(DataTables.instance.iapEntries)
        {
            onProcessPurchase += OnProcessPurchase;
            onPurchaseFailed += OnPurchaseFailed;
        }

        public bool CompletedInit { get; private set; }

        public bool FetchCompleted { get; private set; }

        public event Action<bool> InitializeComplete;

        public List<Product> PendingProducts
        {
            get { return pendingProducts; }
        }

        public IPurchaseProcessor PurchaseProcessor { get; set; }

        /// <summary>Tells the game scene of a purchase that failed (PurchaseFailedCommand).</summary>
        [Inject]
        public PurchaseFailed PurchaseFailed { get; set; }

        void IInAppStore.Init()
        {
            Init(OnInitFinished);
        }

        void IInAppStore.SetFakeStoreUiMode(FakeStoreUIMode fakeStoreUiMode)
        {
            SetFakeStoreUiMode(fakeStoreUiMode);
        }

        public override void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            base.OnInitialized(controller, extensions);
        }

        private void OnInitFinished(bool success, InitializationFailureReason? reason)
        {
            // The products and the purchases the store still holds come with the initialization.
            CompletedInit = true;
            FetchCompleted = true;
            if (InitializeComplete != null)
            {
                InitializeComplete(IsInitialized);
            }
        }

        private bool OnProcessPurchase(Product product, string storeId)
        {
            if (PurchaseProcessor == null)
            {
                if (!pendingProducts.Contains(product))
                {
                    pendingProducts.Add(product);
                }
                return false;
            }

            ProcessAndConfirm(product, storeId);
            // Confirmed once the processor has accepted it.
            return false;
        }

        private async void ProcessAndConfirm(Product product, string storeId)
        {
            if (await PurchaseProcessor.ProcessInAppPurchase(product, storeId))
            {
                pendingProducts.Remove(product);
                controller.ConfirmPendingPurchase(product);
            }
        }

        private void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            pendingProducts.Remove(product);
            PurchaseFailed.Dispatch(product, failureReason);
        }

        /// <summary>
        /// The editor's receipts come from its own purchasing module and are used as they are.
        /// </summary>
        protected override bool TryUseDebugReceipt(ref string receipt)
        {
            return true;
        }

        protected override void DumpProductReceipt(Product product)
        {
            Debug.Log(string.Format("Receipt of {0}: {1}", product.definition.id, product.receipt));
        }

        /// <summary>
        /// The editor has no store signature to check locally: a purchase without a receipt fails.
        /// </summary>
        protected override bool ValidatePurchaseLocal(string receipt, string id)
        {
            return !string.IsNullOrEmpty(receipt);
        }

        protected override Task ValidatePurchaseOnline(string receipt, string id, Product product)
        {
            return SendVerificationRequest(receipt, product);
        }
    }
}
