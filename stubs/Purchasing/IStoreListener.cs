// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the game's
// receiver of the store's answers (initialised or failed, purchase processed or failed).
namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }
}
