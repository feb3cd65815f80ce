// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): a receipt that
// passed validation (GooglePlayReceipt).
namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
    }
}
