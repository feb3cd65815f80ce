/*
 * Tracks two flags for the player's current house: whether soft net worth has reached the house's
 * stars value, and whether every design goal is met. Both are recomputed on round clears, decor
 * purchases and sales, soft changes and house completion. OnValuesChanged is raised only when at
 * least one flag flips.
 */
using System;
using UnityEngine;

public class HouseProgressController {
	public Action OnValuesChanged;

	public bool IsAllSoftEarned { get; private set; }
	public bool IsHouseComplete { get; private set; }

	private HouseLibItem _currentHouse;

	public void Init() {
		LoadCurrentHouse();

		LevelRoundFlow.Instance.OnClear += UpdateProgress;
		Main.Instance.player.OnDecorPurchased += UpdateProgress;
		Main.Instance.player.OnDecorSold += UpdateProgress;
		Main.Instance.player.onChangeSoft += UpdateProgress;
		Main.Instance.player.OnHouseComplete += UpdateProgress;
	}

	public void LoadCurrentHouse() {
		int houseId = Main.Instance.player.GetHouse().id;
		_currentHouse = HouseLibrary.Instance.GetItem(houseId);
		// With no library entry, the flags keep their previous values, and later events leave them
		// unchanged too.
		if (_currentHouse == null) {
			Debug.LogWarning($"Cannot track house progress - there is no house! #id: {houseId}");
			return;
		}

		UpdateProgress();
	}

	/// <summary>
	/// Lets the recompute subscribe to the soft-change event; the passed amount is ignored.
	/// </summary>
	private void UpdateProgress(int softValue) {
		UpdateProgress();
	}

	private void UpdateProgress() {
		if (_currentHouse == null) {
			return;
		}

		bool prevSoftEarned = IsAllSoftEarned;
		bool prevHouseComplete = IsHouseComplete;

		// Reaching the value exactly counts: net worth 50 against stars 50 sets the flag.
		IsAllSoftEarned = Main.Instance.player.GetSoftNetWorth() >= _currentHouse.stars;
		IsHouseComplete = CheckGoalsComplete();

		if (IsAllSoftEarned != prevSoftEarned || IsHouseComplete != prevHouseComplete) {
			if (OnValuesChanged != null) {
				OnValuesChanged();
			}
		}
	}

	private bool CheckGoalsComplete() {
		// A house with no goal list, or an empty one, counts as complete.
		if (_currentHouse == null || _currentHouse.need == null ||	_currentHouse.need.Length == 0) {
			return true;
		}

		// Stops at the first unmet goal.
		foreach (HouseLibItem.DesignGoalData designGoalData in _currentHouse.need) {
			bool isGoalComplete = designGoalData.needs.Check(Main.Instance.player);
			if (!isGoalComplete) {
				return false;
			}
		}

		return true;
	}

}
