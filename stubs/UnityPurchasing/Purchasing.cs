// Stand-in for Unity IAP (UnityEngine.Purchasing): a store with no billing. UnityPurchasing.Initialize
// answers the listener's OnInitialized on the next frame with the products the game configured
// (made-up prices, in USD), and every purchase answers unpaid a second (30 frames) later, as the
// player cancels the store's purchase sheet: OnPurchaseFailed(product, UserCancelled). Only a test may set StandardPurchasingModule.TestPurchasesSucceed,
// which makes purchases go through ProcessPurchase with a made-up receipt instead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Headless;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2
    }

    public enum FakeStoreUIMode
    {
        Default = 0,
        StandardUser = 1,
        DeveloperUser = 2
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable = 0,
        NoProductsAvailable = 1,
        AppNotKnown = 2
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0,
        ExistingPurchasePending = 1,
        ProductUnavailable = 2,
        SignatureInvalid = 3,
        UserCancelled = 4,
        PaymentDeclined = 5,
        DuplicateTransaction = 6,
        Unknown = 7
    }

    public enum PurchaseProcessingResult
    {
        Complete = 0,
        Pending = 1
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> m_Products;

        internal ProductCollection(List<Product> products) { m_Products = products; }

        /// <summary>The product with that id, or with that store-specific id; null if none.</summary>
        public Product WithID(string id)
        {
            return m_Products.FirstOrDefault(p => p.definition.id == id)
                ?? m_Products.FirstOrDefault(p => p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    /// <summary>Store-specific product ids: product id for each store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> m_Dic = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var s in stores) m_Dic[s] = id;
        }

        internal string FirstId { get { return m_Dic.Values.FirstOrDefault(); } }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_Dic.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId, string payload);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule s_Instance;

        /// <summary>
        /// Off: every purchase fails as cancelled by the user, and receipts are not valid. Only a
        /// test may switch it on, to have purchases succeed with a made-up receipt.
        /// </summary>
        public static bool TestPurchasesSucceed;

        public static StandardPurchasingModule Instance()
        {
            if (s_Instance == null) s_Instance = new StandardPurchasingModule();
            return s_Instance;
        }

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<KeyValuePair<ProductDefinition, IDs>> m_Products = new List<KeyValuePair<ProductDefinition, IDs>>();
        private readonly Dictionary<Type, IStoreConfiguration> m_Configurations = new Dictionary<Type, IStoreConfiguration>();

        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = (storeIDs == null ? null : storeIDs.FirstId) ?? id;
            m_Products.RemoveAll(p => p.Key.id == id);
            m_Products.Add(new KeyValuePair<ProductDefinition, IDs>(new ProductDefinition(id, storeId, type), storeIDs));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            IStoreConfiguration c;
            if (!m_Configurations.TryGetValue(typeof(T), out c))
            {
                if (typeof(T) == typeof(IGooglePlayConfiguration)) c = new GooglePlayConfiguration();
                else return default(T);
                m_Configurations[typeof(T)] = c;
            }
            return (T)c;
        }

        private class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public string PublicKey { get; private set; }
            public void SetPublicKey(string key) { PublicKey = key; }
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Answers OnInitialized on the next frame, with a product for each configured one
        /// (OnInitializeFailed(NoProductsAvailable) when none was configured).
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            int index = 0;
            foreach (var p in builder.m_Products)
            {
                // Made-up prices: 0.99, 1.99, 2.99, ... in the order the products were added.
                decimal price = index++ + 0.99m;
                var metadata = new ProductMetadata("$" + price.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    p.Key.id, string.Empty, "USD", price);
                products.Add(new Product(p.Key, metadata) { availableToPurchase = true });
            }
            if (products.Count == 0)
            {
                Engine.AtFrameStart(() => listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
                return;
            }
            var controller = new StoreController(listener, new ProductCollection(products));
            Engine.AtFrameStart(() => listener.OnInitialized(controller, new ExtensionProvider()));
        }

        private class ExtensionProvider : IExtensionProvider { }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener m_Listener;
            private readonly HashSet<Product> m_Pending = new HashSet<Product>();
            private int m_Transactions;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                m_Listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId) { InitiatePurchase(productId, string.Empty); }

            public void InitiatePurchase(string productId, string payload)
            {
                var product = products.WithID(productId);
                if (product == null)
                {
                    Debug.LogError("Unable to purchase unknown product with id: " + productId);
                    var unknown = new Product(new ProductDefinition(productId, productId, ProductType.Consumable), null);
                    Engine.AtFrameStart(() => m_Listener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                if (m_Pending.Contains(product))
                {
                    Engine.AtFrameStart(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }
                if (!StandardPurchasingModule.TestPurchasesSucceed)
                {
                    // No billing: the purchase is never paid; the player cancels the store's purchase
                    // sheet a second (30 frames) after it shows.
                    AfterFrames(30, () => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled));
                    return;
                }
                string transactionId = "TEST." + (++m_Transactions).ToString(System.Globalization.CultureInfo.InvariantCulture);
                Engine.AtFrameStart(() =>
                {
                    product.transactionID = transactionId;
                    product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + transactionId + "\",\"ProductID\":\"" + product.definition.storeSpecificId + "\",\"Payload\":\"" + (payload ?? string.Empty) + "\"}";
                    m_Pending.Add(product);
                    if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                        m_Pending.Remove(product);
                });
            }

            static void AfterFrames(int frames, Action answer) { Engine.AtFrameStart(frames > 1 ? () => AfterFrames(frames - 1, answer) : answer); }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null) m_Pending.Remove(product);
            }
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public interface IValidator
    {
        IPurchaseReceipt[] Validate(string receipt);
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    /// <summary>
    /// Local receipt check. With no billing there are no genuine receipts: every receipt is
    /// rejected, unless a test switched StandardPurchasingModule.TestPurchasesSucceed on.
    /// </summary>
    public class CrossPlatformValidator : IValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (!StandardPurchasingModule.TestPurchasesSucceed || string.IsNullOrEmpty(unityIAPReceipt))
                throw new IAPSecurityException("Receipt is not valid.");
            var t = System.Text.RegularExpressions.Regex.Match(unityIAPReceipt, "\"TransactionID\":\"([^\"]*)\"");
            var p = System.Text.RegularExpressions.Regex.Match(unityIAPReceipt, "\"ProductID\":\"([^\"]*)\"");
            if (!t.Success || !p.Success) throw new IAPSecurityException("Receipt is not valid.");
            return new IPurchaseReceipt[] { new Receipt(p.Groups[1].Value, t.Groups[1].Value) };
        }

        private class Receipt : IPurchaseReceipt
        {
            public Receipt(string productID, string transactionID) { this.productID = productID; this.transactionID = transactionID; purchaseDate = DateTime.UtcNow; }
            public string transactionID { get; private set; }
            public string productID { get; private set; }
            public DateTime purchaseDate { get; private set; }
        }
    }

    /// <summary>The store's public key the validator checks against; the stand-in store has none.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    /// <summary>The store's root certificate the validator checks against; the stand-in store has none.</summary>
    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }
}
