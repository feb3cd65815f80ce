// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the kind of a
// product.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }
}
