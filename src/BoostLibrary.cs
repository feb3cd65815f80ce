/*
 * Describes boosts: each item has a type, a list of named integer properties and a Price built
 * from its serialized price data during Init, and the library maps fixed boost ids to items.
 * BoostData pairs a boost id with a count and exposes its integer weight as a float through the
 * weighted-element interface. Four start boosts map to brick ids position by position through two
 * parallel static lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BoostData : PFExtensions.IElementWithWeight {
	public int id;
	public int count;
	public int weight;

	public float Weight => weight;
}

[Serializable]
public class BoostLibItem : BaseLibItem {
	/// <summary>
	/// Type value that marks a boost as usable at level start; IsStartBoost compares against it.
	/// </summary>
	private const int START_TYPE = 1;

	[SerializeField] private int type;
	public string description;
	public Properties[] properties;
	[SerializeField] private PriceData[] price;

	private Price _price;

	public override void Init() {
		// Price stays null until Init has run.
		_price = new Price(price);
	}

	public bool IsStartBoost => type == START_TYPE; 

	/// <summary>
	/// Returns the value of the first property whose field is "count", or 0 when no property has
	/// that field; an empty array also returns 0.
	/// </summary>
	public int GetCount() {
		if (properties.Length == 0) {
			return 0;
		}

		foreach (var property in properties) {
			if (property.field == "count") {
				return property.value;
			}
		}

		return 0;
	}

	public Price Price => _price;

	[Serializable]
	public struct Properties {
		public int value;
		public string field;
	}
}

[Serializable]
public class BoostLibrary : BaseLibrary {
	public static readonly BoostLibrary Instance = new BoostLibrary();

	public const int ID_ACTION_HIT = 12;
	public const int ID_ACTION_TRANSFORM_TO_LINE = 10;
	public const int ID_ACTION_FREE_SWAP = 7;
	public const int ID_EXTRA_TURNS = 15;
	public const int ID_EXTRA_TURNS_AFTER_LOSE = 25;
	public const int ID_SHUFFLE = 17;
	public const int ID_FAN = 4;
	public const int ID_SHOVEL = 9;
	public const int ID_SWATTER = 5;
	public const int ID_ROCKET = 11;
	public const int ID_FREEZE_TIME = 6;
	public const int ID_ADDITIONAL_TIME = 16;
	public const int ID_ADDITIONAL_TIMERBOMB_TURNS = 18;
	public const int ID_LOCUST_SPRAY = 19;
	public const int ID_ADDITIONAL_TURNS_BEFORE_FAILURE = 20;
	public const int ID_ADDITIONAL_TIME_BEFORE_FAILURE = 21;
	public const int ID_SPRAWL_LINE = 22;
	public const int ID_PROFITABLE_DEAL = 23;
	public const int ID_DISTILLATION = 24;
	public const int ID_REWIND = 25;
	public const int ID_DARTS = 26;
	public const int ID_LANTERN = 27;
	public const int ID_SWISSKNIFE = 28;
	public const int ID_CUTCHAINS = 29;

	public const int ID_ADDITIONAL_TURNS_AT_START = 1;
	public const int ID_ADDITIONAL_TIME_AT_START = 14;
	public const int ID_BOOMERANG = 2;
	public const int ID_PIE = 3;
	public const int ID_COLOR_BOMB = 8;
	public const int ID_STAR_ELIXIR = 13;

	public const int ID_SUPER_CELL_HIT = 32;
	public const int ID_SUPER_LINE_BRICK_HIT = 33;
	public const int ID_SUPER_BOMB_HIT = 34;
	public const int ID_SUPER_COLOR_BOMB_HIT = 35;

	/// <summary>
	/// Parallel to CorrespondingBricks: the boost at index i makes the brick at the same index, so
	/// both lists must keep the same order and length.
	/// </summary>
	public static readonly List<int> BrickStartBoosts = new List<int>() {
		ID_SWISSKNIFE, ID_BOOMERANG, ID_PIE, ID_COLOR_BOMB
	};

	private static readonly List<int> CorrespondingBricks = new List<int>() {
		BrickLibrary.ID_SWISSKNIFE, BrickLibrary.ID_BOOMERANG, BrickLibrary.ID_PIE, BrickLibrary.ID_COLOR_BOMB
	};

	public BoostLibItem GetItem(int id) {
		return (BoostLibItem)GetBaseItem(id);
	}

	/// <summary>
	/// Each of these does a dictionary lookup on every access and is null if that id was not
	/// loaded.
	/// </summary>
	public BoostLibItem StarElixirItem => GetItem(ID_STAR_ELIXIR);
	public BoostLibItem AdditionalTurnsAtStart => GetItem(ID_ADDITIONAL_TURNS_AT_START);
	public BoostLibItem AdditionalTimeAtStart => GetItem(ID_ADDITIONAL_TIME_AT_START);

	/// <summary>
	/// Finds the boost's index in BrickStartBoosts and returns the brick id at that index; ID_PIE
	/// (3) is at index 2, giving BrickLibrary.ID_PIE (8). Only the four start-boost ids are valid,
	/// since any other gives index −1 and the list indexer throws.
	/// </summary>
	public static int BrickIdByBoostId(int id) {
		return CorrespondingBricks[BrickStartBoosts.IndexOf(id)];
	}
}
