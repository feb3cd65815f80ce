// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the products the
// game configures before UnityPurchasing.Initialize (one per id).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        internal List<ProductDefinition> products
        {
            get { return _products; }
        }

        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
        {
            foreach (ProductDefinition product in products)
            {
                if (!_products.Exists(p => p.id == product.id))
                {
                    _products.Add(product);
                }
            }
            return this;
        }
    }
}
