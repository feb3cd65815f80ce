// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the store
// itself. It sells the configured products, but nothing can pay here, so every purchase answers
// OnPurchaseFailed(PaymentDeclined) on a later frame. Only a test's own call
// (BillingStandIn.DeliverPurchase) hands the game a purchase with a receipt.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener _listener;
        private readonly ProductCollection _products;

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            _listener = listener;
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in definitions)
            {
                products.Add(new Product(definition, new ProductMetadata(0m, string.Empty)));
            }
            _products = new ProductCollection(products);
        }

        public ProductCollection products
        {
            get { return _products; }
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                Debug.LogError("Purchasing stand-in: InitiatePurchase without a product");
                return;
            }
            NextFrame.Run(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }

        /// <summary>Hands the listener a paid purchase with this receipt and returns its answer.</summary>
        internal PurchaseProcessingResult Deliver(Product product, string receipt)
        {
            product.receipt = receipt;
            return _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        /// <summary>No App Store is reachable here: restoring fails, on a later frame.</summary>
        public void RestoreTransactions(System.Action<bool> callback)
        {
            NextFrame.Run(() => callback(false));
        }
    }
}
