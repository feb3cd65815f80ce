internal class FountainConditionData : BaseConditionData {
	public FountainConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib) : base(item, savedData, levelLib) {
	}

	public override void CountByType(int typeId) {
		base.CountByType (typeId);
		// Counts fountain events against the base target from the fields.
		if (typeId == ConditionDataType.FOUNTAIN && !IsDone) {
    		currentCount++;

			if (listener != null) {
				listener.UpdateState();
			}
		}
	}
}
