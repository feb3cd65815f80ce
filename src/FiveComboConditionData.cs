/// <summary>
/// Goal that counts qualifying five-cell matches against the base target, notifying its listener on
/// each one until done.
/// </summary>
public class FiveComboConditionData : BaseConditionData {

	public FiveComboConditionData(Condition item, ConditionItemSaveData? savedData) : base(item, savedData) {

	}

	public override void CountByMatchBlow(BaseMatchData match) {
		// A match of five cells whose type is not FiveMatchData is what counts; a FiveMatchData is
		// skipped.
		if(match.cells.Count == 5 && !(match is FiveMatchData) && !this.IsDone) {
			this.currentCount++;
			if(this.listener != null) {
				this.listener.UpdateState();
			}
		}
	}

	public override string GetName() {
		return "Five combo";
	}
}
