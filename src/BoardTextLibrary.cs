/*
 * Hands out the ids of board texts in random order, leaving out any id the caller passes in the
 * exclusion list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BoardTextLibItem : BaseLibItem {
	public override void Init() { }
}

[Serializable]
public class BoardTextLibrary : BaseLibrary {
	public static readonly BoardTextLibrary Instance = new BoardTextLibrary();

	public BoardTextLibItem GetItem(int id) {
		return (BoardTextLibItem)GetBaseItem(id);
	}

	private List<BoardTextLibItem> _itemsList;

	public List<int> GetRandomTextsIndex(List<int> notIncludeIndex) {
		// The typed list is cached on first use, so items that Init adds after that point are not
		// seen here.
		if (_itemsList == null) _itemsList = GetItems<BoardTextLibItem>();

		List<int> availableIds = new List<int>();
		foreach (BoardTextLibItem item in _itemsList) {
			if (notIncludeIndex.Contains(item.id))
				continue;

			availableIds.Add(item.id);
		}

		// Fisher–Yates shuffle from the end: slot i swaps with a random slot in 0..i, and Range's
		// integer upper bound is exclusive, hence i + 1. For ids [3,5,8], i=2 picks n in 0..2 and
		// i=1 picks n in 0..1.
		for (int i = availableIds.Count - 1; i >= 0; i--) {
			int n = UnityEngine.Random.Range(0, i + 1);  // n = 0 <= n <= i
			int value = availableIds[i];
			availableIds[i] = availableIds[n];
			availableIds[n] = value;
		}

		return availableIds;
	}
}
