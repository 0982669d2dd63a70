// Stand-in for Unity IAP's product catalog: read from the Resources text asset "IAPProductCatalog", shaped
// {"products":[{"id":"com.example.item","googlePrice":{"value":0.99}}]}.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public class Price
    {
        public decimal value;
    }

    public class ProductCatalogItem
    {
        public string id;
        public Price googlePrice = new Price();
    }

    public class ProductCatalog
    {
        private readonly List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allProducts
        {
            get { return products; }
        }

        public static ProductCatalog LoadDefaultCatalog()
        {
            ProductCatalog catalog = new ProductCatalog();
            TextAsset asset = Resources.Load<TextAsset>("IAPProductCatalog");
            if (asset == null)
            {
                Debug.Log("IAP: no IAPProductCatalog in Resources; the catalog is empty");
                return catalog;
            }
            using (JsonDocument document = JsonDocument.Parse(asset.text))
            {
                JsonElement list;
                if (!document.RootElement.TryGetProperty("products", out list))
                {
                    return catalog;
                }
                foreach (JsonElement product in list.EnumerateArray())
                {
                    ProductCatalogItem item = new ProductCatalogItem();
                    JsonElement field;
                    if (product.TryGetProperty("id", out field))
                    {
                        item.id = field.GetString();
                    }
                    if (product.TryGetProperty("googlePrice", out field) && field.TryGetProperty("value", out field))
                    {
                        item.googlePrice.value = field.GetDecimal();
                    }
                    catalog.products.Add(item);
                }
            }
            return catalog;
        }
    }

    public static class IAPConfigurationHelper
    {
        public static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog)
        {
            foreach (ProductCatalogItem item in catalog.allProducts)
            {
                // Adds each item as it stands. Unity IAP adds each one as a product with its
                // product type, store-specific ids and payouts.
                builder.items.Add(item);
            }
        }
    }
}
