namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// The app's Google Play public key as the Unity IAP obfuscator writes it. The key is not part
    /// of this checkout and none is made here, so there is no key data: Data() gives null, and
    /// CrossPlatformValidator refuses every Google Play receipt.
    /// </summary>
    public class GooglePlayTangle
    {
        private static readonly byte[] _data = null;

        public static byte[] Data()
        {
            return _data;
        }
    }
}
