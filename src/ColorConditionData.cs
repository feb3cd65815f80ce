/// <summary>
/// Goal that counts each blown colored brick whose color matches the goal's color from the fields,
/// against the base target.
/// </summary>
public class ColorConditionData : BaseConditionData {
	int _partialCount;
	int _totalPartialCount;

	public ColorConditionData(Condition item, ConditionItemSaveData? savedData) : base(item, savedData) {

	}

	public override void CountByBrickBlow(BrickData brick) {
		if(brick.isColored && brick.color == this.Color) {
			this.currentCount++;

			if(this.listener != null) {
				this.listener.UpdateState();
			}
		}
	}

	public override string GetName() {
		// Wraps the label in a rich-text color tag built from the library color's rgb value.
		return "<color=#" + this.Color.rgb + ">" + "Color" + "</color>";
	}
}
