/*
 * Base for id-keyed data libraries: Init fills one dictionary from a deserialized array, calling
 * each item's own Init first, and every lookup reads that same dictionary. Init can run more than
 * once, and a duplicate id keeps the item stored first and only logs a warning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class BaseLibItem {
	public int id;
	public string title;

	public abstract void Init();
}

[Serializable]
public abstract class BaseLibrary {
	public Dictionary<int, BaseLibItem> itemsDict = new Dictionary<int, BaseLibItem>();

	public void Init<T>(T[] itemsArr) {
		if (itemsArr == null) return;

		foreach (T itemT in itemsArr) {
			BaseLibItem item = (object)itemT as BaseLibItem;
			item.Init();

			try {
				itemsDict.Add(item.id, item);
			}
			catch {
				Debug.LogWarning(typeof(T) + " with id " + item.id + " already exists!");
			}
		}
	}
	
	/// <summary>
	/// Builds a new list on each call from every non-null value that is a T, in dictionary
	/// enumeration order.
	/// </summary>
	protected List<T> GetItems<T>() {
		List<T> items = new List<T>();

		foreach (var pair in itemsDict) {
			if (pair.Value == null) continue;
			if (pair.Value is T)
				items.Add((T)(object)pair.Value);
		}

		return items;
	}

	public BaseLibItem GetBaseItem(int id) {
		// Returns null rather than throwing when the id is unknown.
		return itemsDict.ContainsKey(id) ? itemsDict[id] : null;
	}

	public virtual void Clear() {
		itemsDict.Clear();
	}
}
