/// <summary>
/// Marker goal: counts MARK events from CountByType against the level's count of marker elements,
/// stopping at the target, and never calls its listener.
/// </summary>
public class MarkConditionData : BaseConditionData {

	/// <summary>
	/// Hides the base target; TargetCount, IsDone and CompletePercentage all read this one.
	/// </summary>
	int _targetCount;

	public MarkConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib)  : base(item, savedData, levelLib) {
		this._targetCount = levelLib.ConditionElementsCount[CellElementLibrary.ID_MARKER];
	}

	public override int TargetCount {
		get {
			return _targetCount;
		}
	}

	public override bool IsDone {
		get {
			return this.currentCount >= this._targetCount;
		}
	}

	public override void CountByType(int typeId) {
		if(typeId == ConditionDataType.MARK && !this.IsDone) {
			this.currentCount++;
		}
	}

	public override float CompletePercentage {
		get {
			return (float)this.currentCount / (float)this._targetCount;
		}
	}

	public override string GetName() {
		return "Mark";
	}
}
