// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: a product the
// game configures (its id is also its store-specific id).
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }

        public ProductType type { get; private set; }
    }
}
