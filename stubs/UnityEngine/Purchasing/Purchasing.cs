// Stands in for Unity IAP (UnityEngine.Purchasing, .Extension): a store that knows the products the game names and declines every payment.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    /// <summary>A store module the configuration is built for.</summary>
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable exists here. Unity IAP also defines NonConsumable and Subscription.
    /// </summary>
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    /// <summary>
    /// Only PaymentDeclined exists here, and it is the one reason the stub reports. Unity IAP
    /// defines more reasons, such as UserCancelled and ProductUnavailable.
    /// </summary>
    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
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

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    /// <summary>The default store of the platform; the stand-in has one store only.</summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            // The store-specific id is always the plain id here. Unity IAP can map a product to a
            // different id for each store.
            storeSpecificId = id;
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }

        /// <summary>The store's price text; empty, as the stand-in store has no prices.</summary>
        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(string.Empty);
            // Every product is always purchasable here. In Unity IAP this flag comes from the
            // store's product data.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase { get; private set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products;
        }

        /// <summary>The product with this id, or null.</summary>
        public Product WithID(string id)
        {
            foreach (Product product in _products)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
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

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules passed in are ignored here. Unity IAP uses them to choose the store
            // implementation.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The type argument is not kept here. In Unity IAP it becomes the definition's type.
            Products.RemoveAll(p => p.id == id);
            Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    /// <summary>
    /// Connects the game to the store: the listener gets OnInitialized on a later frame with the
    /// products the builder named. Every purchase is declined (OnPurchaseFailed with
    /// PaymentDeclined) and restoring finds nothing: the stand-in never takes a payment.
    /// </summary>
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.Products)
            {
                products.Add(new Product(definition));
            }
            Store store = new Store(listener, new ProductCollection(products));
            StandIn.Post(() =>
            {
                Debug.Log("[IAP] store ready, " + products.Count + " products");
                listener.OnInitialized(store, store);
            });
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener _listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("[IAP] purchase of " + product.definition.id + " started");
                StandIn.Post(() =>
                {
                    Debug.Log("[IAP] purchase of " + product.definition.id + " declined");
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T ? (T)(object)this : default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                StandIn.Post(() =>
                {
                    Debug.Log("[IAP] restore: nothing to restore");
                    if (callback != null)
                    {
                        callback(false);
                    }
                });
            }
        }
    }
}
