// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: the module that
// picks the platform's store (here always the stand-in store).
namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule _instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (_instance == null)
            {
                _instance = new StandardPurchasingModule();
            }
            return _instance;
        }
    }
}
