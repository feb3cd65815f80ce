// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: what the game
// answers after processing a purchase (Complete: the store may close the transaction).
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete
    }
}
