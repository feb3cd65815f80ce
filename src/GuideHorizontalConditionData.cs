/// <summary>
/// Caterpillar goal: blown caterpillar bricks raise the count toward a target from the level's gem
/// counts, while CATERPILLAR_PARTIAL events raise a separate partial count. Progress is reported as
/// the partial count over a total set through SetTotalPartialCount. Both partial values are saved
/// with the count and restored from saved data.
/// </summary>
public class GuideHorizontalConditionData : BaseConditionData {
	int _targetCount;
	int _partialCount;
	int _totalPartialCount;

	public GuideHorizontalConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib) : base(item, savedData, levelLib) {
		this._targetCount = levelLib.ConditionGemsCount [6];
		// The total defaults to 1, so the ratio has a nonzero divisor until SetTotalPartialCount
		// or saved data replaces it.
		this._totalPartialCount = 1;
		if(savedData != null) {
			this._partialCount = savedData.Value.partialCount;
			this._totalPartialCount = savedData.Value.totalPartialCount;
		}
	}

	public void SetTotalPartialCount(int value) {
		this._totalPartialCount = value;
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

	public override void CountByBrickBlow(BrickData brick) {
		if(brick.isCaterpillar && !this.IsDone) {
			this.currentCount++;
			if(this.listener != null) {
				this.listener.UpdateState();
			}
		}
	}

	public override void CountByType(int typeId) {
		// The partial count is not capped and no listener is told.
		if(typeId == ConditionDataType.CATERPILLAR_PARTIAL) {
			this._partialCount++;
		}
	}

	public override float CompletePercentage {
		get {
			// Example: 3 partial events of a total of 4 gives 0.75, whatever currentCount is.
			return (float)this._partialCount / (float)this._totalPartialCount;
		}
	}

	public override string GetName() {
		return "Caterpillar";
	}

	public override ConditionItemSaveData SaveToObject() {
		var o = base.SaveToObject();
		o.partialCount = this._partialCount;
		o.totalPartialCount = this._totalPartialCount;
		return o;
	}
}
