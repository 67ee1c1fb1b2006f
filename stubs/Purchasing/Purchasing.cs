// Stand-in for Unity IAP (UnityEngine.Purchasing, .Extension, .Security): the store initializes
// with the products it is given and answers unpaid (a purchase fails with UserCancelled) unless a
// test's own call sets StandInStore.PayNextPurchases = true; then ProcessPurchase gets the product
// with a Google Play receipt. Every answer comes on a later frame, as from the phone's store.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        /// <summary>
        /// Unity IAP also has Complete; this stub has Pending alone.
        /// </summary>
        Pending
    }

    public enum PurchaseFailureReason
    {
        /// <summary>
        /// Unity IAP's enum also has members this stub lacks, such as ProductUnavailable,
        /// SignatureInvalid and PaymentDeclined.
        /// </summary>
        PurchasingUnavailable,
        ExistingPurchasePending,
        UserCancelled,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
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
        public ProductMetadata metadata { get; private set; }
        public string transactionID { get; internal set; }
        /// <summary>Unity IAP's receipt: {"Store","TransactionID","Payload"}; null until paid.</summary>
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all
        {
            get { return products; }
        }

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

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
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        internal readonly StandInStore.GooglePlayConfiguration googlePlay = new StandInStore.GooglePlayConfiguration();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored in this stub, whereas in Unity IAP they decide the store.
            return new ConfigurationBuilder();
        }

        /// <summary>A product added twice is kept once, as the store does.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The product type is dropped in this stub; Unity IAP keeps it on the product's
            // definition.
            if (!definitions.Any(d => d.id == id))
            {
                definitions.Add(new ProductDefinition(id));
            }
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            if (googlePlay is T)
            {
                return (T)(object)googlePlay;
            }
            return default(T);
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>On a later frame: OnInitialized with the builder's products, or
        /// OnInitializeFailed(NoProductsAvailable) when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.Initialize(listener, builder);
        }
    }

    /// <summary>The store itself, with the switches a test sets and what the store was given.</summary>
    public static class StandInStore
    {
        /// <summary>While true, every purchase is paid; by default the player cancels.</summary>
        public static bool PayNextPurchases = false;
        /// <summary>The price every product shows.</summary>
        public static decimal Price = 0.99m;
        public static string CurrencyCode = "USD";
        public static string PriceString = "$0.99";

        /// <summary>Each purchase asked for: "id paid" or "id cancelled".</summary>
        public static readonly List<string> Purchases = new List<string>();
        /// <summary>The transaction ids the game confirmed.</summary>
        public static readonly List<string> Confirmed = new List<string>();

        private static int transactionCount;

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // In this stub every product gets the same price and currency and takes its id as its
            // title, where Unity IAP takes these from the store's listing.
            Product[] products = builder.definitions.Select(d => new Product(d, new ProductMetadata
            {
                localizedPriceString = PriceString,
                localizedTitle = d.id,
                isoCurrencyCode = CurrencyCode,
                localizedPrice = Price
            })).ToArray();
            NativeMessages.Post(() =>
            {
                if (products.Length == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
                else
                {
                    listener.OnInitialized(new Controller(listener, new ProductCollection(products)), new Extensions());
                }
            });
        }

        internal static void Purchase(IStoreListener listener, Product product)
        {
            bool paid = PayNextPurchases;
            Purchases.Add(product.definition.id + (paid ? " paid" : " cancelled"));
            NativeMessages.Post(() =>
            {
                if (paid)
                {
                    transactionCount++;
                    product.transactionID = "GPA.0000-0000-0000-" + transactionCount.ToString("00000");
                    product.receipt = Receipt(product);
                    // The returned result is ignored in this stub; in Unity IAP, Complete finishes
                    // the transaction at once and Pending waits for ConfirmPendingPurchase.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
            });
        }

        /// <summary>Google Play's purchase in Unity IAP's receipt: Payload holds "json" (the
        /// purchase) and "signature".</summary>
        private static string Receipt(Product product)
        {
            string purchase = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", product.transactionID },
                { "packageName", Application.identifier },
                { "productId", product.definition.id },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", "token-" + product.transactionID }
            });
            // The signature is fixed text in this stub, not Google Play's signature over the
            // purchase json.
            string payload = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "json", purchase },
                { "signature", "stand-in-signature" }
            });
            return JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "Store", "GooglePlay" },
                { "TransactionID", product.transactionID },
                { "Payload", payload }
            });
        }

        private class Controller : IStoreController
        {
            private readonly IStoreListener listener;

            public Controller(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                Purchase(listener, product);
            }

            public void ConfirmPendingPurchase(Product product)
            {
                // In this stub the call is only recorded, while Unity IAP finishes the pending
                // transaction in the store.
                Confirmed.Add(product.transactionID);
            }
        }

        private class Extensions : IExtensionProvider
        {
        }

        internal class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            /// <summary>
            /// The key is ignored in this stub; Unity IAP hands it to the Google Play store.
            /// </summary>
            public void SetPublicKey(string key)
            {
            }
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }

    public interface IStoreConfiguration
    {
    }
}

// Receipt validators: the code imports this namespace but calls none of them.
namespace UnityEngine.Purchasing.Security
{
}
