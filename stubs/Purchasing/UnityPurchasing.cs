// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the entry point.
// Initialize answers on a later frame: OnInitialized with the configured products, or
// OnInitializeFailed(NoProductsAvailable) when none was configured.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>The store that initialised last (BillingStandIn delivers purchases to it).</summary>
        internal static StandInStore current;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.products);
            NextFrame.Run(() =>
            {
                if (store.products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                current = store;
                listener.OnInitialized(store, store);
            });
        }
    }
}
