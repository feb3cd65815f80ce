// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the App Store
// extension (restoring earlier purchases).
using System;

namespace UnityEngine.Purchasing
{
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }
}
