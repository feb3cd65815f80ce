/*
 * Owns the level's goal list and routes game events to it. SetConditions builds the list with the
 * score goal first and the factory's goals after it, then Load caches the goal of each type used
 * here for quick access. The CountBy methods forward each event to every goal and mark the cached
 * average stale, and CompletePercentage averages the goals other than score. LoadFromObject
 * rebuilds the list from saved counts and calls Load itself.
 */
using System.Collections.Generic;
using System.Linq;

public class ConditionDataManager {

	readonly LevelData _level;
	/// <summary>
	/// Set true by each call that may change a count; CompletePercentage recomputes only while it
	/// is true.
	/// </summary>
	bool _completePercentageIsInvalid;
	float _completePercentageCache;

	List<BaseConditionData> _conditionList;
	ScoreConditionData _score;

	GuideVerticalConditionData _guidableVertical;
	GuideHorizontalConditionData _guidableHorizontal;
	ShellConditionData _shells;
	FourComboConditionData _lineBricks;
	FiveComboConditionData _colorBombs;
	TreasureConditionData _treasures;
	ColorConditionData _coloredBricks;
	CatConditionData _cat;
	BelkaConditionData _belka;
	FlowerPotConditionData _flowerPot;

	public event System.Action onMainConditionsComplete;

	public ConditionDataManager(LevelData level) {
		this._level = level;
	}

	public void Load() {
		// Must run after SetConditions, since ConditionByType walks the list it builds; each field
		// is null when the level has no goal of that type.
		this._guidableVertical = this.ConditionByType(typeof(GuideVerticalConditionData)) as GuideVerticalConditionData;
		this._guidableHorizontal = this.ConditionByType(typeof(GuideHorizontalConditionData)) as GuideHorizontalConditionData;
		this._shells = this.ConditionByType(typeof(ShellConditionData)) as ShellConditionData;
		this._lineBricks = this.ConditionByType(typeof(FourComboConditionData)) as FourComboConditionData;
		this._colorBombs = this.ConditionByType(typeof(FiveComboConditionData)) as FiveComboConditionData;
		this._treasures = this.ConditionByType(typeof(TreasureConditionData)) as TreasureConditionData;
		this._coloredBricks = this.ConditionByType(typeof(ColorConditionData)) as ColorConditionData;
		this._cat = this.ConditionByType(typeof(CatConditionData)) as CatConditionData;
		this._score = this.ConditionByType(typeof(ScoreConditionData)) as ScoreConditionData;
		this._belka = this.ConditionByType(typeof(BelkaConditionData)) as BelkaConditionData;
		this._flowerPot = this.ConditionByType (typeof(FlowerPotConditionData)) as FlowerPotConditionData;

		this._completePercentageIsInvalid = true;
	}

	public BaseConditionData ConditionByType(System.Type type) {
		foreach(var c in this._conditionList) {
			// Exact type match, so a derived class is not found through its base type, and with
			// two goals of one type the first wins.
			if(c.GetType() == type) {
				return c;
			}
		}
		return null;
	}

	public void Clear() {
	}

	public float CompletePercentage {
		get {
			if(!this._completePercentageIsInvalid) {
				return this._completePercentageCache;
			}
			float percent = 0f;

			int count = this._conditionList.Count;
			for(int i = 0; i < this._conditionList.Count; i++) {
				// Type 0 is the score goal; it is dropped from both the sum and the count.
				if(this._conditionList[i].Type == 0) {
					count--;
					continue;
				}
				// A done goal adds exactly 1, so going past a target does not raise the average.
				// Example: score plus goals at done and 0.5 gives (1 + 0.5) / 2 = 0.75.
				if(this._conditionList[i].IsDone) {
					percent += 1;
				} else {
					percent += this._conditionList[i].CompletePercentage;
				}
			}

			this._completePercentageCache = percent / (float)count;
			this._completePercentageIsInvalid = false;
			return this._completePercentageCache;
		}
	}

	public bool TestScoreOnlyCondition() {
		// True only for a level without goals of its own, where the list holds just the score
		// goal.
		return this._conditionList.Count == 1 && this._conditionList[0] is ScoreConditionData;
	}

	public ScoreConditionData Score {
		get {
			return this._score;
		}
	}

	public void SetCurrentScore(int value) {
		this._completePercentageIsInvalid = true;

		// Only the first score goal in the list is updated.
		foreach(BaseConditionData cond in this._conditionList) {
			if(cond is ScoreConditionData) {
				(cond as ScoreConditionData).currentCount = value;
				break;
			}
		}
	}

	public void SetConditions(LevelLibItem libItem, Dictionary<int, ConditionItemSaveData> savedData = null) {
		List<BaseConditionData> conditions = new List<BaseConditionData>();
		// The score goal (type 0) comes first: the first star's points. It is left out of the main
		// goals and the average, and is the only goal of a level without goals.
		ScoreConditionData score = new ScoreConditionData();
		// Saved score progress is looked up at key SCORE (0), the place the score goal gets in
		// SaveToObject.
		score.LoadScoreCondition(libItem.MinGradingPoints, savedData != null && savedData.ContainsKey(ConditionDataType.SCORE) ? savedData[ConditionDataType.SCORE] : (ConditionItemSaveData?)null);
		conditions.Add(score);
		// The factory returns null for a level without goals; then the list is the score goal
		// alone.
		List<BaseConditionData> conds = ConditionDataFactory.CreateConditions(libItem, savedData);
		if(conds != null) {
			conditions = conditions.Concat(conds).ToList();
		}

		// Replaces the list outright, so Load must run again before the cached typed fields point
		// at the new goals.
		this._conditionList = conditions;
	}

	public bool IsComplete() {
		// No list yet counts as complete.
		if(this._conditionList == null) {
			return true;
		}

		// Unlike IsCompleteMainConditions, the score goal must be done too.
		foreach(BaseConditionData cond in this._conditionList) {
			if(cond.IsDone == false) {
				return false;
			}
		}

		return true;
	}

	public int GetColOfConditions() {
		return this._conditionList.Count;
	}

	public bool IsCompleteMainConditions() {
		foreach(BaseConditionData cond in this._conditionList) {
			if(cond is ScoreConditionData) {
				continue;
			}

			if(cond.IsDone == false) {
				return false;
			}
		}

		// Raised on each call that finds the main goals done, so repeated calls raise it again;
		// with only the score goal it is raised at once.
		if(this.onMainConditionsComplete != null) {
			onMainConditionsComplete();
		}

		return true;
	}

	public void CountByMatchBlow(BaseMatchData match) {
		this._completePercentageIsInvalid = true;
		// The cache is marked stale before forwarding, whether or not any goal changes; each goal
		// decides for itself whether the event counts.
		foreach(BaseConditionData cond in this._conditionList) {
			cond.CountByMatchBlow(match);
		}
	}

	public void CountByBrickBlow(BrickData brickData) {
		this._completePercentageIsInvalid = true;
		foreach(BaseConditionData cond in this._conditionList) {
			cond.CountByBrickBlow(brickData);
		}
	}

	public void CountByType(int typeId) {
		this._completePercentageIsInvalid = true;
		foreach(BaseConditionData cond in this._conditionList) {
			cond.CountByType(typeId);
		}
	}

	public CatConditionData Cat {
		get {
			return this._cat;
		}
	}

	public FlowerPotConditionData FlowerPot {
		get {
			return this._flowerPot;
		}
	}

	public List<BaseConditionData> ConditionList {
		get {
			return this._conditionList;
		}
	}

	public GuideHorizontalConditionData GuidableHorizontal {
		get {
			return this._guidableHorizontal;
		}
	}

	public BelkaConditionData Belka {
		get {
			return this._belka;
		}
	}

	public ConditionSaveData SaveToObject() {
		var data = new Dictionary<int, ConditionItemSaveData>();

		// Keyed by place in the list, the score goal first at 0, so two goals of one type keep
		// their own counts.
		foreach(BaseConditionData condition in this._level.ConditionList) {
			// data.Count grows by one each pass, so keys run 0, 1, 2 in list order.
			data[data.Count] = condition.SaveToObject();
		}

		var output = new ConditionSaveData() {
			data = data
		};

		return output;
	}

	public void LoadFromObject(ConditionSaveData file) {
		// Rebuilds every goal from the level's library item and the saved counts, then re-caches
		// the typed fields.
		this.SetConditions(this._level.LibItem, file.data);
		this.Load();
	}

	public bool IsColorInConditions(ColorLibItem color) {
		// The score goal's Color is null, so a null argument matches it.
		BaseConditionData conditionData = this._conditionList.Find (cond => cond.Color == color);
		return conditionData != null;
	}

	public int[] GetIds() {
		int[] ids = new int[ConditionList.Count];
		for (int i = 0; i < ids.Length; i++) {
			ids[i] = ConditionList [i].Type;
		}
		return ids;
	}
	public int[] GetPercentages() {
		int[] percentages = new int[ConditionList.Count];
		for (int i = 0; i < percentages.Length; i++) {
			// Truncated percentages, in the same order as GetIds.
			percentages[i] = ConditionList[i].CompletePercentage100;
		}
		return percentages;
	}
}
