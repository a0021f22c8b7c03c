// Stands in for Unity's in-app purchasing (UnityEngine.Purchasing) as used by src/Purchases.cs:
// a billing stand-in with no real store behind it. Products come from the configuration builder with
// plain USD price tiers. Every purchase is declined, and nothing gets owned, unless a test calls
// StoreStandIn.ApproveNextPurchaseForTest() first.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreConfiguration { }

    public interface IMicrosoftConfiguration : IStoreConfiguration
    {
        bool useMockBillingSystem { get; set; }
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public FakeStoreUIMode useFakeStoreUIMode;

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
        public string localizedPriceString { get; }

        public ProductMetadata(string isoCurrencyCode, decimal localizedPrice, string localizedPriceString)
        {
            this.isoCurrencyCode = isoCurrencyCode;
            this.localizedPrice = localizedPrice;
            this.localizedPriceString = localizedPriceString;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; internal set; }
        public bool hasReceipt { get; internal set; }
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        internal ProductCollection(Product[] all) { this.all = all; }

        public Product WithID(string id)
        {
            foreach (Product p in all)
                if (p.definition.id == id) return p;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class ConfigurationBuilder
    {
        readonly StoreConfigurations configurations = new StoreConfigurations();
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        // One object answers every store's configuration interface; nothing here reads the settings.
        public T Configure<T>() where T : IStoreConfiguration { return (T)(IStoreConfiguration)configurations; }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }

        class StoreConfigurations : IMicrosoftConfiguration, IGooglePlayConfiguration
        {
            public bool useMockBillingSystem { get; set; }
            public string publicKey;
            public void SetPublicKey(string key) { publicKey = key; }
        }
    }

    public static class UnityPurchasing
    {
        static readonly decimal[] priceTiers = { 0.99m, 4.99m, 9.99m, 19.99m, 49.99m, 99.99m };

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var countPerType = new Dictionary<ProductType, int>();
            var products = new List<Product>();
            foreach (ProductDefinition def in builder.products)
            {
                countPerType.TryGetValue(def.type, out int order);
                countPerType[def.type] = order + 1;
                // Prices follow the order of AddProduct within each product type: the first
                // consumable costs 0.99 USD, the second 4.99, and the seventh and every later one
                // 99.99. Unity instead takes each product's price and currency from the store,
                // localized for the player.
                decimal price = priceTiers[Math.Min(order, priceTiers.Length - 1)];
                string priceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
                products.Add(new Product(def, new ProductMetadata("USD", price, priceString)));
            }
            var store = new StandInStore(listener, new ProductCollection(products.ToArray()));
            // OnInitialized is called before Initialize returns, and OnInitializeFailed is never
            // called here. In Unity the call comes later, once the store has answered, and
            // initialization can fail.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The test-only switch of the billing stand-in. Nothing outside a test calls it.</summary>
    public static class StoreStandIn
    {
        internal static bool approveNext;

        public static void ApproveNextPurchaseForTest() { approveNext = true; }
    }

    // The store behind the controller and its extensions.
    class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Non-consumables approved so far in this process, with their receipts, in purchase order.
        static readonly List<KeyValuePair<string, string>> ownedNonConsumables = new List<KeyValuePair<string, string>>();
        static int transactionCount;

        readonly IStoreListener listener;
        Action<Product> deferredListener;

        public ProductCollection products { get; }

        public StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(IStoreExtension)this; }

        public void InitiatePurchase(Product product)
        {
            if (product == null || !product.availableToPurchase)
            {
                Console.WriteLine("[store] purchase " + product?.definition.id + ": unavailable");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            string id = product.definition.id;
            // A purchase that was not approved beforehand fails at once as PaymentDeclined, with
            // no dialog. In Unity the store shows its own purchase flow and the player decides.
            if (!StoreStandIn.approveNext)
            {
                Console.WriteLine("[store] purchase " + id + ": declined");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            StoreStandIn.approveNext = false;
            Console.WriteLine("[store] purchase " + id + ": approved");
            product.hasReceipt = true;
            product.receipt = BuildReceipt(product);
            if (product.definition.type == ProductType.NonConsumable)
                ownedNonConsumables.Add(new KeyValuePair<string, string>(id, product.receipt));
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// <summary>
        /// The callback is kept but never called here. On Apple's store Unity calls it when a
        /// purchase is deferred, such as one waiting for approval.
        /// </summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback) { deferredListener = callback; }

        /// <summary>
        /// Only the non-consumables approved earlier in this process are replayed, and the callback
        /// always reports success. In Unity the store restores the account's purchases from earlier
        /// sessions and installs too, and the callback can report failure.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            int restored = 0;
            foreach (KeyValuePair<string, string> owned in ownedNonConsumables.ToArray())
            {
                Product product = products.WithID(owned.Key);
                if (product == null) continue;
                product.hasReceipt = true;
                product.receipt = owned.Value;
                restored++;
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            Console.WriteLine("[store] restore: " + restored + " purchase(s)");
            callback?.Invoke(true);
        }

        // Unity's receipt: {Store, TransactionID, Payload}, Payload being the store's own JSON,
        // here shaped like Google Play's {json, signature}.
        static string BuildReceipt(Product product)
        {
            transactionCount++;
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            string transactionId = "STANDIN." + now + "." + transactionCount;
            // Relaxed escaping keeps the base64 signature's '+' and '/' as they are, not as \u escapes.
            var options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            string purchaseJson = JsonSerializer.Serialize(new PurchaseData
            {
                orderId = transactionId,
                productId = product.definition.id,
                purchaseTime = now,
                purchaseState = 0,
            }, options);
            string payload = JsonSerializer.Serialize(new Payload
            {
                json = purchaseJson,
                signature = Sign(purchaseJson),
            }, options);
            return JsonSerializer.Serialize(new Receipt { Store = "StandInStore", TransactionID = transactionId, Payload = payload }, options);
        }

        // No store key to sign with here: the signature is a SHA-256 digest of the purchase JSON.
        static string Sign(string json)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
        }

        class Receipt { public string Store; public string TransactionID; public string Payload; }
        class Payload { public string json; public string signature; }
        class PurchaseData { public string orderId; public string productId; public long purchaseTime; public int purchaseState; }
    }
}
