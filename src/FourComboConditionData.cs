/// <summary>
/// Goal that counts FourMatchData matches against the base target, notifying its listener on each
/// one until done.
/// </summary>
public class FourComboConditionData : BaseConditionData {

	public FourComboConditionData(Condition item, ConditionItemSaveData? savedData) : base(item, savedData) {

	}

	public override void CountByMatchBlow(BaseMatchData match) {
		if(match is FourMatchData && !this.IsDone) {
			this.currentCount++;
			if(this.listener != null) {
				this.listener.UpdateState();
			}
		}
	}

	public override string GetName() {
		return "Four combo";
	}
}
