// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: why the store
// could not be initialised.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        /// <summary>None of the configured products is sold by the store.</summary>
        NoProductsAvailable
    }
}
