/*
 * Handles Unity IAP store callbacks through a lazily created single instance. InitializePurchasing
 * registers each BankLibrary item that has a store identifier as a consumable and passes this
 * object to UnityPurchasing. The initialization callback stores the controller and extension
 * provider. Buy remembers the bank id and syncs the purchase place before starting a purchase.
 * ProcessPurchase then validates the receipt, reports success through OnPurchaseProcessed, and
 * sends the token with that bank id to the server billing call. Failures and cancellations reach
 * the same callback with a different PurchaseResult.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using _GarmeRel.Scripts.Player;


public class IAPManager : IStoreListener
{
    public Action<string, PurchaseResult> OnPurchaseProcessed;

    public IStoreController storeController; // The Unity Purchasing system.
    public IExtensionProvider storeExtensionProvider; // The store-specific Purchasing subsystems.

    private static IAPManager _instance;
    /// <summary>
    /// This marks an initialization in progress. Both initialization callbacks clear it, so a
    /// failed attempt can be retried.
    /// </summary>
    bool _initializationActivated;
    /// <summary>
    /// The bank id from the latest Buy call. One value is shared by all purchases, and LogPurchase
    /// reads it later.
    /// </summary>
    int _bankId;

    public static IAPManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IAPManager();
            }
            return _instance;
        }
    }

    public void InitializePurchasing() {
        Debug.Log("InitializePurchasing");
        if (_initializationActivated)
            return;

        // The flag is set before the IsInitialized check. Once purchasing is ready, a repeated
        // call leaves the flag set, so later calls stop at the first check.
        _initializationActivated = true;

        if (IsInitialized())
        {
            Debug.Log("IAPManager: Purchasing has already been initialized");
            return;
        }

        UnityPurchasing.Initialize(this, Builder());
    }

    ConfigurationBuilder Builder()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProducts(ProductsFromLibrary());
        return builder;
    }

    List<ProductDefinition> ProductsFromLibrary()
    {
        var productDefinitions = new List<ProductDefinition>();
        foreach (var item in BankLibrary.Instance.Items)
        {
            // Items without a store identifier are skipped. All other items are consumables and
            // can be bought repeatedly.
            if (string.IsNullOrEmpty(item.StoreIdentifier))
                continue;

            productDefinitions.Add(new ProductDefinition(item.StoreIdentifier, ProductType.Consumable));
        }
        return productDefinitions;
    }

    public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return storeController != null && storeExtensionProvider != null;
    }


    /// <summary>
    /// Returns true only when a purchase was started; the outcome arrives later through
    /// ProcessPurchase or OnPurchaseFailed. _bankId and the sync are set before any check, even
    /// when this returns false.
    /// </summary>
    public bool Buy(string storeSpecificId, int bankId) {
        _bankId = bankId;
        SyncPurchasePlace();

        if (!IsInitialized())
        {
            Debug.Log("IAPManager: Buy FAIL. Not initialized.");

            var locale = Localization.Instance.locale.UI.alerts.internetProblems;
            WindowsManager.Instance.ShowAlertWindow(locale.title, locale.purchaseDescription);

            return false;
        }

        // WithID returns null for an unknown id, which falls through to the failure branch.
        Product product = storeController.products.WithID(storeSpecificId);
        if (product != null && product.availableToPurchase)
        {
            Debug.Log("IAPManager: Purchasing product asychronously: " + product.definition.id);
            storeController.InitiatePurchase(product);
            return true;
        }
        else
        {
            Debug.LogError("IAPManager: BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            return false;
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("IAPManager: RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restore runs only on Apple platforms. The callback here only logs, and restored
        // transactions arrive through ProcessPurchase like any purchase.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
             Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("IAPManager: RestorePurchases started ...");
            var apple = storeExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("IAPManager: RestorePurchases continuing: " + result
                    + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("IAPManager: RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAPManager: initialized");
        this.storeController = controller;
        this.storeExtensionProvider = extensions;
        _initializationActivated = false;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAPManager: OnInitializeFailed InitializationFailureReason:" + error);
        _initializationActivated = false;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        Debug.Log("IAPManager: ProcessPurchase: PASS. Product: " + args.purchasedProduct.definition.id);
        try {
            // The validator checks receipt signatures against the GooglePlayTangle and AppleTangle
            // data and the app identifier. Validate throws on an invalid receipt, and the catch
            // below handles that.
            var p = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
            IPurchaseReceipt[] result = p.Validate(args.purchasedProduct.receipt);
            foreach (IPurchaseReceipt productReceipt in result)
            {
                // Only Google Play receipts trigger the callback, the server call and external
                // logging. Other receipt types pass without notice.
                if (productReceipt is GooglePlayReceipt google)
                {
                    Debug.Log("IAPManager: Verify receipt for " + google.productID);
                    
                    OnPurchaseProcessed?.Invoke(google.productID, PurchaseResult.success);
                    LogPurchase(google.productID, google.packageName, google.purchaseToken);
                    var metadata = args.purchasedProduct.metadata;
                    var transaction = new ExternalLogTransaction
                    {
                        id = google.transactionID, 
                        productId = google.productID, 
                        price = (float)metadata.localizedPrice, 
                        currencyCode = metadata.isoCurrencyCode
                    };
                    ExternalLoggerManager.Instance.LogBillingPurchase(transaction);
                }
            }
        }
        catch (Exception exception) {
            Debug.LogError(exception);
        }
        // Complete is returned both on success and after an exception, so the store treats the
        // transaction as finished.
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A user cancellation is logged as information and any other reason as an error. The
        // callback below maps them to cancel or failure.
        if (failureReason == PurchaseFailureReason.UserCancelled) {
            Debug.Log(string.Format("IAPManager: OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
        } else
        {
            Debug.LogError(string.Format("IAPManager: OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
        }

        if (OnPurchaseProcessed != null)
        {
            PurchaseResult result = failureReason == PurchaseFailureReason.UserCancelled ? PurchaseResult.cancel : PurchaseResult.failure;
            OnPurchaseProcessed(product.definition.storeSpecificId, result);
        }
    }
    
    private void SyncPurchasePlace()
    {
        ServerSyncHelper.BillingSync(_GarmeRel.Scripts.Player.Player.CurrentPlace);
    }

    #region Log
    
    public void LogPurchase(string productStoreSpecificId, string packageName, string purchaseToken)
    {
        // A zero bank id, which is the value before any Buy, is logged as an error. The server
        // call still goes ahead with it.
        if(_bankId == 0)
            Debug.LogErrorFormat("RequestBilling.Callback wrong data: bankId: {0}, productStoreSpecificId: {1}, packageName: {2}", _bankId, productStoreSpecificId, packageName);
        
        Garmerel.Server.RequestBilling.Callback(purchaseToken, packageName, productStoreSpecificId, _bankId);
    }

    #endregion
}
