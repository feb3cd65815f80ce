/*
 * Stores brick definitions with a point value and a colored flag, and names the fixed brick ids
 * that other code uses, such as the start-boost mapping in BoostLibrary.
 */
using System;

[Serializable]
public class BrickLibItem : BaseLibItem {
	public int points;
	public bool colored;

	public override void Init() {}
}

[Serializable]
public class BrickLibrary : BaseLibrary {
	public static readonly BrickLibrary Instance = new BrickLibrary();

	public const int ID_SIMPLE = 1;
	public const int ID_LINE = 12;

	public const int ID_BOMB = 5;
	public const int ID_COLOR_BOMB = 4;
	public const int ID_PIE = 8;
	public const int ID_TIMER_BOMB = 3;
	public const int ID_BOOMERANG = 9;
	public const int ID_GARBAGE = 10;
	public const int ID_ANTILINE = 11;

	public const int ID_FALL_GUIDABLE = 7;
	public const int ID_CATERPILLAR = 6;
	public const int ID_LOCUST = 2;
	public const int ID_FISH = 13;
	public const int ID_SPRAWLER = 14;
	public const int ID_SWISSKNIFE = 15;
	public const int ID_BAILER = 17;

	/// <summary>
	/// Null for an unknown id; throws InvalidCastException if the stored item is not a
	/// BrickLibItem.
	/// </summary>
	public BrickLibItem GetItem(int id) {
		return (BrickLibItem)GetBaseItem(id);
	}
}
