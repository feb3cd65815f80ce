/// <summary>
/// Holds one level goal's progress: a type id, a target count from the level's condition fields,
/// and a current count restored from saved data. Subclasses override the three CountBy hooks, which
/// ConditionDataManager calls on every goal for each event, and some keep their own target in place
/// of the base one. IsDone, CompletePercentage and SaveToObject read the count back out. The score
/// goal skips Load and is filled by LoadScoreCondition instead.
/// </summary>
public class BaseConditionData {
	int _type;
	int _targetCount;
	public int currentCount;
	ConditionLibItem _conditionLibItem;
	ColorLibItem _color;

	public IConditionItem listener;

	/// <summary>
	/// An id of 0 skips Load, so type, target, library item and color keep their defaults; saved
	/// data is applied either way.
	/// </summary>
	public BaseConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib = null) {
		if (item.id != 0) {
			this.Load(item);
		}

		if (savedData != null) {
			this.currentCount = savedData.Value.current;
		}
	}

	protected void Load (Condition source)
	{
		_type = source.id;
		_conditionLibItem = ConditionLibrary.Instance.GetItem (_type);

		// A zero count in the fields leaves the target at 0, so IsDone is true from the start
		// unless a subclass supplies its own target.
		if (source.fields.count != 0) {
			_targetCount = source.fields.count;
		}

		// Color 0 means no color, and Color then stays null.
		if (source.fields.color != 0) {
			_color = ColorLibrary.Instance.GetItem (source.fields.color);
		}
	}

	public virtual bool IsDone {
		get {
			return this.currentCount >= this._targetCount;
		}
	}

	public virtual float CompletePercentage {
		get {
			return (float)this.currentCount / (float)this._targetCount;
		}
	}

	/// <summary>
	/// Truncates toward zero: 7 of 9 gives 0.777…, so 77.
	/// </summary>
	public int CompletePercentage100 {
		get {
			return (int) (this.CompletePercentage * 100f);
		}
	}

	public virtual int TargetCount {
		get {
			return this._targetCount;
		}
	}

	/// <summary>
	/// Used for the score goal, which skips Load, so ConditionLibItem and Color stay null here.
	/// </summary>
	public void LoadScoreCondition(int targetCount, ConditionItemSaveData? savedData = null) {
		this._type = ConditionDataType.SCORE;
		this._targetCount = targetCount;

		if(savedData.HasValue) {
			this.currentCount = savedData.Value.current;
		}
	}

	public virtual void CountByMatchBlow(BaseMatchData match) {

	}

	public virtual void CountByBrickBlow(BrickData brick) {

	}

	public virtual void CountByType(int typeId) {

	}

	public int Type {
		get {
			return this._type;
		}
	}

	public virtual string GetName() {
		return GetType().Name;
	}

	public ColorLibItem Color {
		get {
			return this._color;
		}
	}

	/// <summary>
	/// Only the current count is saved; subclasses with more state add to the returned value.
	/// </summary>
	public virtual ConditionItemSaveData SaveToObject() {
		var o = new ConditionItemSaveData() {
			current = this.currentCount
		};

		return o;
	}

	public ConditionLibItem ConditionLibItem {
		get {
			return this._conditionLibItem;
		}
	}
}
