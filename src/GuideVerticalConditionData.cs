/// <summary>
/// Rune goal: counts blown rune bricks against the base target from the fields, notifying its
/// listener until done.
/// </summary>
public class GuideVerticalConditionData : BaseConditionData {

	public GuideVerticalConditionData(Condition item, ConditionItemSaveData? savedData) : base(item, savedData) {}

	public override void CountByBrickBlow(BrickData brick) {
		if(brick.isRune && !this.IsDone) {
			this.currentCount++;
			if(this.listener != null) {
				this.listener.UpdateState();
			}
		}
	}

	public override string GetName() {
		return "Rune";
	}
}
