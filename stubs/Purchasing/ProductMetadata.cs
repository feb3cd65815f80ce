// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the store's
// price data of a product. No store answers here, so the price is 0 and the currency unknown ("").
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
        {
            this.localizedPrice = localizedPrice;
            this.isoCurrencyCode = isoCurrencyCode;
        }

        public decimal localizedPrice { get; private set; }

        public string isoCurrencyCode { get; private set; }
    }
}
