// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: STAND-IN ONLY,
// for tests. Nothing in the game calls this. It is the one way a purchase reaches the game as
// paid: the test names the product and gives the receipt the store would have made. The game
// still validates that receipt (CrossPlatformValidator) before crediting anything.
using System;

namespace UnityEngine.Purchasing
{
    public static class BillingStandIn
    {
        /// <summary>
        /// Delivers a paid purchase of the product (its id) with this Unity IAP receipt to the
        /// listener of the initialised store (ProcessPurchase), at once, and returns its answer.
        /// </summary>
        public static PurchaseProcessingResult DeliverPurchase(string productId, string receipt)
        {
            StandInStore store = UnityPurchasing.current;
            if (store == null)
            {
                throw new InvalidOperationException("The purchasing stand-in is not initialised");
            }
            Product product = store.products.WithID(productId);
            if (product == null)
            {
                throw new ArgumentException("No configured product " + productId, nameof(productId));
            }
            return store.Deliver(product, receipt);
        }
    }
}
