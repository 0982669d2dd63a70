// Stand-in for Unity IAP's initialisation and store: initialisation succeeds on the next frame with the
// configured products; every purchase answers unpaid (OnPurchaseFailed, PaymentDeclined) and restore finds
// nothing. Only a test's call to TestHandPurchase hands the listener a purchase.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private StandardPurchasingModule(AppStore store)
        {
            Store = store;
        }

        internal AppStore Store { get; private set; }

        public static StandardPurchasingModule Instance(AppStore androidStore)
        {
            return new StandardPurchasingModule(androidStore);
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductCatalogItem> items = new List<ProductCatalogItem>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// Both module arguments are ignored. Unity IAP's builder takes its store and settings from
        /// the modules it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }
    }

    public abstract class UnityPurchasing
    {
        private static IStoreListener initializedListener;
        private static StoreController initializedController;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController(listener, builder);
            Debug.Log("IAP: initializing with " + controller.products.all.Length + " products");
            // Initialization succeeds even with zero products. Unity IAP answers that case through
            // OnInitializeFailed with NoProductsAvailable.
            StoreController.NextFrame(() =>
            {
                initializedListener = listener;
                initializedController = controller;
                listener.OnInitialized(controller, controller);
            });
        }

        // Test hook (not in Unity IAP): hands the last initialised listener a purchase of productId carrying
        // this receipt, as the store would after a payment, and returns the listener's answer.
        public static PurchaseProcessingResult TestHandPurchase(string productId, string receipt)
        {
            if (initializedListener == null)
            {
                throw new InvalidOperationException("UnityPurchasing has not initialized a listener");
            }
            Product known = initializedController.Find(productId);
            Product product = new Product(known.definition, known.metadata, receipt);
            Debug.Log("IAP: test hands over a purchase of " + productId);
            return initializedListener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }

    internal class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;

        internal StoreController(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            List<Product> all = new List<Product>();
            foreach (ProductCatalogItem item in builder.items)
            {
                // The price is a dollar sign followed by the catalog value: 0.99 gives "$0.99". It
                // replaces the store's localized price string.
                string price = "$" + item.googlePrice.value.ToString(CultureInfo.InvariantCulture);
                all.Add(new Product(new ProductDefinition(item.id, item.id), new ProductMetadata(price), null));
            }
            products = new ProductCollection(all.ToArray());
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            Product product = Find(productId);
            bool known = Array.IndexOf(products.all, product) >= 0;
            PurchaseFailureReason reason = known ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable;
            Debug.Log("IAP: purchase of " + productId + " not paid (" + reason + ")");
            NextFrame(() => listener.OnPurchaseFailed(product, reason));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            // Hands out the Apple extension whichever store was chosen. Unity IAP gives only the
            // extensions of the store in use.
            return this is T ? (T)(object)this : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("IAP: restore found no purchases");
            NextFrame(() => callback(true));
        }

        // The configured product with this id, or a bare product for an unknown id.
        internal Product Find(string productId)
        {
            foreach (Product product in products.all)
            {
                if (product.definition.id == productId)
                {
                    return product;
                }
            }
            return new Product(new ProductDefinition(productId, productId), new ProductMetadata(string.Empty), null);
        }

        internal static void NextFrame(Action action)
        {
            Action<float, float> once = null;
            once = (scaledDelta, unscaledDelta) =>
            {
                Engine.Tick -= once;
                action();
            };
            Engine.Tick += once;
        }
    }
}
