/// <summary>
/// Goal that counts BELKA events from CountByType against a target that is the larger of the
/// level's Belka element count and the nuts generator's total.
/// </summary>
public class BelkaConditionData : BaseConditionData {

	/// <summary>
	/// Hides the base target; the overrides below read this one.
	/// </summary>
	int _targetCount;

	public BelkaConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib) : base(item, savedData, levelLib) {
		_targetCount = levelLib.ConditionElementsCount [CellElementLibrary.ID_BELKA];
		LevelGeneratorStruct generator = levelLib.GetSpecialGeneratorById (SpecialGeneratorLibrary.ID_NUTS);
		// Example: 4 placed elements and a generator total of 6 gives 6; with no nuts generator
		// the element count stands.
		_targetCount = System.Math.Max (_targetCount, generator != null ? generator.Props.totalCount : 0);
	}

	public override int TargetCount {
		get {
			return _targetCount;
		}
	}

	public override bool IsDone {
		get {
			return currentCount >= _targetCount;
		}
	}

	public override float CompletePercentage {
		get {
			return (float)currentCount / (float)_targetCount;
		}
	}

	public override void CountByType (int typeId) {
		base.CountByType (typeId);
		// There is no IsDone check, so counting goes on past the target.
		if (typeId == ConditionDataType.BELKA) {
			currentCount++;
			if (listener != null) {
				listener.UpdateState ();
			}
		}
	}

	public override string GetName() {
		return "Belka";
	}
}
