using System.Collections.Generic;

public sealed class ConditionDataFactory {

	/// <summary>
	/// Returns null, not an empty list, when the level has no conditions. Saved data is keyed by
	/// place in the goal list, after the score goal at 0 (ConditionDataManager.SaveToObject).
	/// </summary>
	public static List<BaseConditionData> CreateConditions(LevelLibItem levelLib, Dictionary<int, ConditionItemSaveData> savedData = null) {
		List<BaseConditionData> conds = null;
		foreach(Condition condition in levelLib.condition) {
			if(conds == null) {
				conds = new List<BaseConditionData>();
			}
			BaseConditionData cond = CreateCondition(levelLib, condition, savedData != null && savedData.ContainsKey(conds.Count + 1) ? savedData[conds.Count + 1] : (ConditionItemSaveData?)null);
			if(cond != null) {
				conds.Add(cond);
			}
		}

		return conds;
	}

	static BaseConditionData CreateCondition(LevelLibItem levelLib, Condition item, ConditionItemSaveData? savedData = null) {
		// An id with no case here gives null, and the caller leaves it out of the list. Score (0)
		// and id 17 have no case.
		switch(item.id) {
			case ConditionDataType.GUIDE_HOR:
				return new GuideHorizontalConditionData(item, savedData, levelLib);

			// Some conditions are built without the level item, and those keep the target from the
			// condition fields.
			case ConditionDataType.GUIDE_VERT:
				return new GuideVerticalConditionData(item, savedData);

			case ConditionDataType.SHELL:
				return new ShellConditionData(item, savedData, levelLib);

			case ConditionDataType.COLOR:
				return new ColorConditionData(item, savedData);

			case ConditionDataType.FOUR_BRICK_COMBO:
				return new FourComboConditionData(item, savedData);

			case ConditionDataType.FIVE_BRICK_COMBO:
				return new FiveComboConditionData(item, savedData);

			case ConditionDataType.CRAWLING_UP:
				return new CrawlingUpConditionData(item, savedData);

			case ConditionDataType.MARK:
				return new MarkConditionData(item, savedData, levelLib);

			case ConditionDataType.TREASURE:
				return new TreasureConditionData(item, savedData, levelLib);

			case ConditionDataType.SPIDER:
				return new SpiderConditionData(item, savedData, levelLib);

			case ConditionDataType.CAT:
				return new CatConditionData(item, savedData, levelLib);

			case ConditionDataType.SPIDER_COUNTABLE:
				return new SpiderCountableConditionData(item, savedData);

			case ConditionDataType.SPRAWLER:
				return new SprawlerConditionData(item, savedData, levelLib);

			case ConditionDataType.WHALE:
				return new WhaleConditionData(item, savedData, levelLib);

			case ConditionDataType.FOUNTAIN:
				return new FountainConditionData(item, savedData, levelLib);

			case ConditionDataType.TIMER_BOMB:
				return new TimerBombConditionData(item, savedData, levelLib);
			
			case ConditionDataType.FLOWER_POT:
				return new FlowerPotConditionData(item, savedData, levelLib);

			case ConditionDataType.BELKA:
				return new BelkaConditionData(item, savedData, levelLib);
		}

		return null;
	}
}
