/// <summary>
/// Goal that counts blown locust bricks against the base target, stopping at the target; like
/// MarkConditionData it never calls its listener.
/// </summary>
public class CrawlingUpConditionData : BaseConditionData {

	public CrawlingUpConditionData(Condition item, ConditionItemSaveData? savedData) : base(item, savedData) {

	}

	public override void CountByBrickBlow(BrickData brick) {
		if(brick.isLocust && !this.IsDone ) {
			this.currentCount++;
		}
	}

	public override string GetName() {
		return "Locust";
	}
}
