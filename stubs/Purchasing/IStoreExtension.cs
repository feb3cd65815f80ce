// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the base of
// a store's platform extensions.
namespace UnityEngine.Purchasing
{
    public interface IStoreExtension
    {
    }
}
