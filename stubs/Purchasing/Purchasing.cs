// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid unless a test sets answerPaid.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IStoreExtension { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }

    [Serializable]
    public class ProductDefinition
    {
        public string id;
        public ProductType type;
        /// <summary>
        /// The same as id here, unlike Unity IAP, where a store can give the product its own id.
        /// </summary>
        public string storeSpecificId { get { return id; } }

        public ProductDefinition() { }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string isoCurrencyCode, decimal localizedPrice)
        {
            this.isoCurrencyCode = isoCurrencyCode;
            this.localizedPrice = localizedPrice;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Always true here; in Unity IAP it depends on what the store reports for the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return receipt != null; } }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public void AddProduct(string id, ProductType type) { definitions.Add(new ProductDefinition(id, type)); }
    }

    public static class UnityPurchasing
    {
        /// <summary>Set by a test's own code only: purchases are then answered paid. Unpaid by default.</summary>
        public static bool answerPaid;
        /// <summary>The store's price list (its console), read at Initialize; a product not in it costs 0.</summary>
        public static readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal>();
        public static string isoCurrencyCode = "USD";
        /// <summary>The paid non-consumables of the player's store account: they keep a receipt and are restored.</summary>
        public static readonly HashSet<string> owned = new HashSet<string>();

        /// <summary>
        /// Callbacks arrive before Initialize returns, unlike Unity IAP, which initializes
        /// asynchronously and calls the listener later.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (var d in builder.definitions)
            {
                decimal price;
                prices.TryGetValue(d.id, out price);
                var p = new Product { definition = d, metadata = new ProductMetadata(isoCurrencyCode, price) };
                if (owned.Contains(d.id)) Store.GiveReceipt(p);
                store.products.all.Add(p);
            }
            Console.WriteLine("[IAP] store initialized with " + builder.definitions.Count + " products");
            if (builder.definitions.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            else listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        public ProductCollection products { get; private set; }

        public Store(IStoreListener listener)
        {
            this.listener = listener;
            products = new ProductCollection();
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(IStoreExtension)this; }

        public void InitiatePurchase(Product product)
        {
            string id = product.definition.id;
            if (!UnityPurchasing.answerPaid)
            {
                Console.WriteLine("[IAP] purchase of " + id + " declined: not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            GiveReceipt(product);
            if (product.definition.type != ProductType.Consumable) UnityPurchasing.owned.Add(id);
            Console.WriteLine("[IAP] purchase of " + id + " paid: " + product.metadata.localizedPrice.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + product.metadata.isoCurrencyCode);
            // The returned PurchaseProcessingResult is ignored, so Pending acts like Complete
            // here, unlike Unity IAP, which keeps a pending purchase until it is confirmed.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (var p in products.all.FindAll(q => UnityPurchasing.owned.Contains(q.definition.id)))
            {
                Console.WriteLine("[IAP] purchase of " + p.definition.id + " restored");
                listener.ProcessPurchase(new PurchaseEventArgs(p));
            }
            Console.WriteLine("[IAP] restore finished");
            callback(true);
        }

        // A receipt as Unity IAP writes it: Store, TransactionID, and the store's own Payload as a JSON string.
        internal static void GiveReceipt(Product p)
        {
            p.transactionID = Guid.NewGuid().ToString("N");
            string purchase = JsonSerializer.Serialize(new { orderId = p.transactionID, productId = p.definition.id });
            string payload = JsonSerializer.Serialize(new { json = purchase, signature = "" });
            p.receipt = JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = p.transactionID, Payload = payload });
        }
    }
}
