// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the products of
// the initialised store.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products;
        }

        internal int Count
        {
            get { return _products.Count; }
        }

        /// <summary>The product with this id, or null.</summary>
        public Product WithID(string id)
        {
            return _products.Find(p => p.definition.id == id);
        }

        /// <summary>The product with this store-specific id, or null.</summary>
        public Product WithStoreSpecificID(string id)
        {
            return _products.Find(p => p.definition.storeSpecificId == id);
        }
    }
}
