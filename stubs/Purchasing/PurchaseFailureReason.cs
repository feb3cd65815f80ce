// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: why a purchase
// failed.
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        UserCancelled,
        /// <summary>No payment was made (every purchase here, as nothing can pay).</summary>
        PaymentDeclined
    }
}
