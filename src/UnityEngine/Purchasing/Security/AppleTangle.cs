namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// The Apple root certificate as the Unity IAP obfuscator writes it. It is not part of this
    /// checkout and none is made here, so there is no data: Data() gives null, and
    /// CrossPlatformValidator refuses every Apple receipt.
    /// </summary>
    public class AppleTangle
    {
        private static readonly byte[] _data = null;

        public static byte[] Data()
        {
            return _data;
        }
    }
}
