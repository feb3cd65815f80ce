// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the purchase
// handed to IStoreListener.ProcessPurchase.
namespace UnityEngine.Purchasing
{
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
