using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// A pack of hard coins in the bank window: amount, price (the store's when it is known),
/// crossed-out fake price and description. A click starts the purchase; the window's buttons
/// stay off until the purchase is answered, or come back at once when it cannot start.
/// </summary>
public class BankItem : MonoBehaviour
{
    private const string POPULAR = "popular";
    private const string PROFIT = "profit";

    [SerializeField] private Text _amount = null;
    [SerializeField] private Text _price = null;
    [SerializeField] private Text _fakePrice = null;
    [SerializeField] private Text _description = null;
    [SerializeField] private BaseButton _buyBtn = null;

    private BankLibItem _item;
    private BankWindow _window;

    public void Load(BankLibItem item, BankWindow window)
    {
        _item = item;
        _window = window;

        _amount.text = item.amount.ToString();
        _price.text = GetPriceText(item);
        _fakePrice.text = item.fakePrice > 0 ? item.fakePrice.ToString("0.##", CultureInfo.InvariantCulture) : string.Empty;
        _description.text = GetDescription(item.description);

        SetListener();
    }

    public void SetListener()
    {
        if (_item == null)
            return;

        _buyBtn.RemoveListener(OnBuyClick);
        _buyBtn.AddListener(OnBuyClick);
    }

    public void RemoveListener()
    {
        _buyBtn.RemoveListener(OnBuyClick);
    }

    private void OnBuyClick()
    {
        _window.RemoveAllListeneres();
        if (!IAPManager.Instance.Buy(_item.StoreIdentifier, _item.id))
        {
            _window.SetAllListeners();
        }
    }

    private static string GetPriceText(BankLibItem item)
    {
        IAPManager iap = IAPManager.Instance;
        if (iap.IsInitialized())
        {
            Product product = iap.storeController.products.WithID(item.StoreIdentifier);
            if (product != null)
                return product.metadata.localizedPrice.ToString("0.##", CultureInfo.InvariantCulture) + " " + product.metadata.isoCurrencyCode;
        }
        return item.price.ToString("0.##", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The library marks packs "popular" or "profit"; those take the locale's text, any other
    /// description is shown as it is.
    /// </summary>
    private static string GetDescription(string description)
    {
        var locale = Localization.Instance.locale.UI.bank;
        switch (description)
        {
            case POPULAR:
                return locale.popular;
            case PROFIT:
                return locale.profit;
            default:
                return description ?? string.Empty;
        }
    }
}
