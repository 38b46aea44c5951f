// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid.
// Prices come from StandardPurchasingModule.Catalogue (product id -> price in USD), which the scene
// fills; a product missing from it costs 0. Initialize lists the added products, available, with no
// receipt, and calls OnInitialized on the next frame. Every purchase is declined on the next frame.
// Apple restore answers true on the next frame with nothing restored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseFailureReason { PaymentDeclined }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class MacAppStore
    {
        public const string Name = "MacAppStore";
    }

    public class StandardPurchasingModule
    {
        /// <summary>Prices by product id, in USD. The scene fills it.</summary>
        public static readonly Dictionary<string, decimal> Catalogue = new Dictionary<string, decimal>();

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    /// <summary>Store-specific ids of one product: pairs of (id, store name).</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();

        public void Add(string id, string store)
        {
            ids.Add(new KeyValuePair<string, string>(id, store));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            // The module argument is ignored here, whereas Unity IAP builds the configuration from
            // the module's stores.
            return new ConfigurationBuilder();
        }

        /// <summary>The first of the store ids (if any) becomes the product's store-specific id.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The stub takes the first id whatever store it names, whereas Unity IAP uses the id
            // listed for the store that is running.
            var storeId = storeIDs == null ? id : storeIDs.Select(p => p.Key).DefaultIfEmpty(id).First();
            products.Add(new ProductDefinition(id, storeId, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }

        /// <summary>A USD price, written like "$4.99".</summary>
        public ProductMetadata(decimal price)
        {
            localizedPrice = price;
            // The price string always uses a dollar sign and USD here, whereas Unity IAP gives the
            // store's localized price string and currency code.
            localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
            isoCurrencyCode = "USD";
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Every product is purchasable in this stub, whereas in Unity IAP the store decides
        /// availability.
        /// </summary>
        public bool availableToPurchase { get; } = true;
        public string receipt { get; }
        public string transactionID { get; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        public Product(ProductDefinition definition, ProductMetadata metadata, string receipt = null, string transactionID = null)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.receipt = receipt;
            this.transactionID = transactionID;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        public ProductCollection(Product[] all)
        {
            this.all = all;
        }

        /// <summary>The product with this id, or null.</summary>
        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        /// <summary>Lists the added products with their catalogue prices on the next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            EngineLoop.NextFrame(() =>
            {
                var products = builder.products.Select(d => new Product(d, new ProductMetadata(
                    StandardPurchasingModule.Catalogue.TryGetValue(d.id, out var price) ? price : 0m))).ToArray();
                Debug.Log("Store initialized with " + products.Length + " products");
                var store = new Store(listener, new ProductCollection(products));
                listener.OnInitialized(store, store);
            });
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            public ProductCollection products { get; }

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("Store: purchase of " + product.definition.id + " declined (unpaid)");
                EngineLoop.NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

            public T GetExtension<T>()
            {
                return this is T extension ? extension : default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("Store: restore finished, nothing to restore");
                EngineLoop.NextFrame(() => callback(true));
            }
        }
    }

    /// <summary>JSON reading through System.Text.Json, with MiniJson's result types.</summary>
    public static class MiniJson
    {
        /// <summary>
        /// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, numbers long or
        /// double. Null or unreadable input gives null.
        /// </summary>
        public static object JsonDecode(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (var document = JsonDocument.Parse(json))
                {
                    return Convert(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (var property in element.EnumerateObject())
                    {
                        dictionary[property.Name] = Convert(property.Value);
                    }
                    return dictionary;
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out var integer) ? integer : (object)element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
