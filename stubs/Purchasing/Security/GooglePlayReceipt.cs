// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): a validated
// Google Play purchase, read from the signed purchase data.
namespace UnityEngine.Purchasing.Security
{
    public class GooglePlayReceipt : IPurchaseReceipt
    {
        internal GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.packageName = packageName;
            this.purchaseToken = purchaseToken;
        }

        public string productID { get; private set; }

        /// <summary>The Google order id.</summary>
        public string transactionID { get; private set; }

        public string packageName { get; private set; }

        public string purchaseToken { get; private set; }
    }
}
