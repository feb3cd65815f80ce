/// <summary>
/// Goal that counts blown bricks in the fish state against the level's count of cat elements, and
/// stops counting once done.
/// </summary>
public class CatConditionData : BaseConditionData {

	/// <summary>
	/// Hides the base target; TargetCount, IsDone and CompletePercentage all read this one.
	/// </summary>
	int _targetCount;

	public CatConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib)  : base(item, savedData, levelLib) {
		_targetCount = levelLib.ConditionElementsCount[CellElementLibrary.ID_CAT];
	}

	public override int TargetCount {
		get {
			return _targetCount;
		}
	}

	public override void CountByBrickBlow(BrickData brick) {
		if(brick.State is FishBrickState && !IsDone) {
			this.currentCount++;

			if(this.listener != null) {
				this.listener.UpdateState();
			}
		}
	}

	public override bool IsDone {
		get {
			return this.currentCount >= this._targetCount;
		}
	}

	public override float CompletePercentage {
		get {
			return (float)this.currentCount / (float)this._targetCount;
		}
	}

	public override string GetName() {
		return "Cat";
	}
}
