/*
 * Load fills the texts from the bank's first-payment item and subscribes UpdateTimer to the
 * controller's one-second tick and OnPurchaseProcessed to the store, and OnDestroy drops both
 * subscriptions. A click asks IAPManager to buy the item; the answer comes back through
 * OnPurchaseProcessed, which credits the pack, marks the sale bought and closes the window. A tick
 * that finds no time left also closes it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The running first-payment sale: its pack, price and time left. Buying it credits the pack like
/// the bank does and ends the sales; the window closes when the sale runs out.
/// </summary>
public class ActionWindow : BaseWindow
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _description;
	[SerializeField] private Text _amountTF;
	[SerializeField] private Text _priceTF;
	[SerializeField] private Text _timerTF;
	[SerializeField] private Button _purchaseBtn;
	[SerializeField] private Text _purchaseBtnText;
	[SerializeField] private BaseButton _closeBtn;

	private BankLibItem _item;

	public override void Load(params object[] options)
	{
		// The window's options are not passed on to the base window.
		base.Load();

		_item = BankLibrary.Instance.GetFirstPaymentActionItem();

		LocaleLibrary.UILocale.ActionLocale locale = Localization.Instance.locale.UI.action;
		_title.text = locale.panel;
		_purchaseBtnText.text = locale.purchase;
		_description.text = _item.description;
		_amountTF.text = _item.amount.ToString();
		_priceTF.text = _item.price.ToString();
		UpdateTimer();

		_purchaseBtn.onClick.AddListener(OnPurchaseClick);
		_closeBtn.AddListener(Close);

		ActionController.Instance.OnTick += UpdateTimer;
		IAPManager.Instance.OnPurchaseProcessed += OnPurchaseProcessed;
		ExternalLoggerManager.Instance.LogActionOpen();
	}

	private void OnDestroy()
	{
		ActionController.Instance.OnTick -= UpdateTimer;
		IAPManager.Instance.OnPurchaseProcessed -= OnPurchaseProcessed;
	}

	private void UpdateTimer()
	{
		int timeLeft = ActionController.Instance.GetTimeLeft();
		// GetTimeLeft gives a negative value both when the sale has run out and, as -1, once it
		// was bought, so either case closes the window; at exactly 0 seconds the timer still
		// shows.
		if (timeLeft < 0)
		{
			// Ticks keep arriving while the window is closing, so without this check each of them
			// would call Close again.
			if (!_isClosed)
			{
				Close();
			}
			return;
		}

		_timerTF.text = PFExtension.SecondsToTime(timeLeft, true);
	}

	private void OnPurchaseClick()
	{
		ExternalLoggerManager.Instance.LogActionItemClick(_item);
		IAPManager.Instance.Buy(_item.StoreIdentifier, _item.id);
	}

	private void OnPurchaseProcessed(string storeSpecificId, PurchaseResult result)
	{
		// The store event also reports purchases made elsewhere, such as bank packs, so only a
		// successful purchase of this window's item is credited here.
		if (result != PurchaseResult.success || storeSpecificId != _item.StoreIdentifier)
		{
			return;
		}

		PlayerModel player = Main.Instance.player;
		player.ChangeHard(_item.amount, false);
		if (_item.drop != null)
		{
			player.ApplyDrops(new Drops(_item.drop.ToArray()), false);
		}
		AudioManager.Instance.PlaySound("UI/add_hard", false, 0.05f);

		// The pack is credited before the sale is finished; FinishWithPurchase sets the bought
		// flag, which makes GetTimeLeft answer -1 from then on.
		ActionController.Instance.FinishWithPurchase();
		Close();
	}
}
