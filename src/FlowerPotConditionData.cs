/// <summary>
/// Goal counted in bailers: the fields' count is the number of pots, and the target is that times
/// BailerBrickGenerator.BAILERS_PER_POT. Blown bailer bricks and FLOWER_POT events each add one. A
/// separate flower stage counter cycles through IncreaseFlowerStage.
/// </summary>
public class FlowerPotConditionData : BaseConditionData {

	int _targetCount;
	public ColorLibItem CurrentColor;
	int _currentFlowerStage;

	public FlowerPotConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib) : base(item, savedData, levelLib) {
		// Read straight from the fields into a field that hides the base target.
		this._targetCount = item.fields.count;
	}

	public override int TargetCount {
		get {
			// Example: 2 pots with 3 bailers per pot gives a target of 6.
			return this._targetCount * BailerBrickGenerator.BAILERS_PER_POT;
		}
	}

	public override bool IsDone {
		get {
			return this.currentCount >= TargetCount;
		}
	}

	public void IncreaseFlowerStage() {
		// The stage runs from 1 up to BAILERS_PER_POT and then wraps back: with 3 per pot it goes
		// 1, 2, 3, 1.
		if( this._currentFlowerStage >= BailerBrickGenerator.BAILERS_PER_POT ) {
			this._currentFlowerStage = 0;
		}

		this._currentFlowerStage ++;
	}

	public override void CountByBrickBlow(BrickData brick) {
		// Bailer blows count even after the goal is done, unlike FLOWER_POT events.
		if(brick.isBailer) {
			Increase ();
		}
	}

	public override void CountByType(int typeId) {
		if (typeId == ConditionDataType.FLOWER_POT && !IsDone) {
			Increase ();
		}
	}

	void Increase() {
		currentCount++;
		if(this.listener != null) {
			this.listener.UpdateState();
		}
	}

	public override float CompletePercentage {
		get {
			// currentCount counts bailers, so it is divided by the bailers all pots need.
			return (float)this.currentCount / (float)TargetCount;
		}
	}

	public int CurrentFlowerStage {
		get {
			return this._currentFlowerStage;
		}
	}

	public override string GetName() {
		return "FlowerPot";
	}
}
