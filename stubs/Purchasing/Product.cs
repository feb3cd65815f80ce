// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: a product of the
// initialised store; its receipt is set only when a purchase is delivered (BillingStandIn).
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase { get; private set; }

        /// <summary>The Unity IAP receipt of the last delivered purchase; null before any.</summary>
        public string receipt { get; internal set; }
    }
}
