// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the store
// handed to IStoreListener.OnInitialized: its products and the purchase call.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }
}
