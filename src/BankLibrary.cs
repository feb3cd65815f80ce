/*
 * Holds purchasable bank offers in the base class's shared item dictionary and finds them by
 * numeric id, by offer kind or by store product id. Every lookup other than GetItem rebuilds a
 * typed list from the dictionary on each call, so it scans all items each time and guarantees no
 * order among them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BankLibItem : BaseLibItem {
	public int karma;
	public int type;
	public int targeting;
	public string description;
	public int currency;
	public int order;
	public int amount;
	public float fakePrice;
	public float price;
	public List<DropData> drop;

	[SerializeField] private string productIdAnd;
	[SerializeField] private string productIdIos;
	[SerializeField] private string productIdAz;
	[SerializeField] private string productIdFbgr;

	/// <summary>
	/// Store matching goes through the Android product id alone.
	/// </summary>
	public string StoreIdentifier => productIdAnd;

	public enum Type {
		Simple = 1,
		FailSpecialOffer = 2,
		SpecialOffer = 3,
		FirstPay = 4
	}

	public override void Init() {}
}

[Serializable]
public class BankLibrary : BaseLibrary {
	public static readonly BankLibrary Instance = new BankLibrary();

	public BankLibItem GetItem(int id) {
		return (BankLibItem)GetBaseItem(id);
	}

	public BankLibItem GetFirstPaymentActionItem() {
		// Returns the first offer whose type equals FirstPay (4), or null when there is none; with
		// several such offers, which one comes back depends on dictionary enumeration order.
		return Items.Find(item => item.type == (int)BankLibItem.Type.FirstPay);
	}

	public BankLibItem GetItemByStoreId(string storeId) {
		return Items.Find(item => item.StoreIdentifier == storeId);
	}

	public List<BankLibItem> GetItemsWithDrop() {
		List<BankLibItem> items = GetItems<BankLibItem>();
		return items.FindAll(o => o.drop != null);
	}

	public List<BankLibItem> Items => GetItems<BankLibItem>();

	public enum BankType {
		Common = 1,
		Failure = 2,
		Targeted = 3,
		FirstPayment = 4
	}
}
