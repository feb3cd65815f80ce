/*
 * Shows purchasable hard-currency packs and credits the player when an in-app purchase succeeds.
 * Load collects the BankItem children of the grid, pairs them with library entries sorted by their
 * order field, and stores a close callback that is fired once the base window finishes closing.
 * Start subscribes to purchase results and OnDestroy unsubscribes. After every purchase result,
 * whatever its outcome, the item and close-button listeners are attached again, pairing with
 * RemoveAllListeneres, which detaches them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BankWindow : BaseWindow
{
    [SerializeField] private Text _title = null;
    [SerializeField] private BaseButton _closeBtn = null;
    [SerializeField] private GameObject _itemsGrid = null;

    private List<BankItem> _items = null;
    private Action _onCloseCallback = null;
    private string _place = null;

    protected override void Start()
    {
        base.Start();
        _closeBtn.AddListener(Close);
        IAPManager.Instance.OnPurchaseProcessed += PurchaseFinished;
        ExternalLoggerManager.Instance.LogBankOpen();
    }

    private void OnDestroy()
    {
        IAPManager.Instance.OnPurchaseProcessed -= PurchaseFinished;
    }

    private void PurchaseFinished(string storeSpecificId, PurchaseResult result)
    {
        // The lookup result is null when no library entry matches the store id; on success the
        // sound still plays, but no currency is added.
        BankLibItem item = BankLibrary.Instance.GetItemByStoreId(storeSpecificId);

        switch (result)
        {
            case PurchaseResult.success:
                Debug.Log("Bank window buy success");
                if (item != null)
                {
                    Main.Instance.player.ChangeHard(item.amount, false);
                }
                AudioManager.Instance.PlaySound("UI/add_hard", false, 0.05f);
                break;

            case PurchaseResult.failure:
                Debug.Log("PurchaseResult.failure");
                break;

            case PurchaseResult.cancel:
                Debug.Log("PurchaseResult.cancel");
                break;

        }

        // Runs for success, failure and cancel alike, so listeners removed through
        // RemoveAllListeneres come back after any result.
        SetAllListeners();
    }

    public override void Load(params object[] options)
    {
        base.Load();
        // The window is still inactive here (WindowsManager opens it inactive), so inactive items count.
        _items = new List<BankItem>(_itemsGrid.GetComponentsInChildren<BankItem>(true));
        SettingItems();
        _title.text = Localization.Instance.locale.UI.bank.title;

        // options must hold at least one element or indexing throws; a non-Action value becomes
        // null through "as", and then no callback fires.
        _onCloseCallback = options[0] as Action;
        // FireCloseCallback clears the stored callback after calling it, so it runs at most once.
        OnCloseDone += FireCloseCallback;
    }

    private void FireCloseCallback()
    {
        if (_onCloseCallback != null)
        {
            _onCloseCallback();
            _onCloseCallback = null;
        }
    }

    private void SettingItems()
    {
        List<BankLibItem> itemsLib = new List<BankLibItem>(BankLibrary.Instance.Items);
        itemsLib.Sort(CompareBankItems);

        // Only as many views as both lists allow are loaded: with 5 library entries and 3 BankItem
        // views, the first 3 entries by order fill them.
        int max = itemsLib.Count < _items.Count ? itemsLib.Count : _items.Count;

        for (int i = 0; i < max; i++)
        {
            _items[i].Load(itemsLib[i], this);
        }
    }

    /// <summary>
    /// Ascending by order; List.Sort is not stable, so entries with equal order values may come out
    /// in any sequence.
    /// </summary>
    private int CompareBankItems(BankLibItem one, BankLibItem two)
    {
        return one.order.CompareTo(two.order);
    }

    public void RemoveAllListeneres()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].RemoveListener();
        }

        _closeBtn.RemoveAllListeners();
    }
    
    public void SetAllListeners()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].SetListener();
        }

        _closeBtn.AddListener(Close);
    }
}
