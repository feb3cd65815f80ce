/*
 * Spends the player's hard currency on a level boost when the player can afford it, and records
 * the amount spent and the boost count. It returns false and changes nothing otherwise.
 */
using UnityEngine;

public class PurchaseController {
	private static PurchaseController _instance;

	public PurchaseController() {
		_instance = this;
	}

	/// <summary>
	/// The constructor stores itself as the shared instance, so the first use of Instance creates
	/// it and later uses return it.
	/// </summary>
	public static PurchaseController Instance => _instance ?? new PurchaseController();

	#region LEVEL BOOST

	public bool PurchaseLevelBoost(BoostLibItem boost) {
		Price currentPrice = boost.Price;
		int hardCount = currentPrice.GetHard();
		if (Main.Instance.player.HasHard(hardCount)) {
			Main.Instance.player.DecrementHard(hardCount);
			Main.Instance.player.levelBoostHardCount += hardCount;
			Main.Instance.player.levelBoughtBoostCount += 1;
			return true;
		}
		return false;
	}

	#endregion
}
