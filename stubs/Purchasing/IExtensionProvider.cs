// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the store's
// platform extensions (IAppleExtensions).
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }
}
