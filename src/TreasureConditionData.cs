/// <summary>
/// Tracks a treasure goal whose target is the level's treasure element count. Each TREASURE event
/// adds one to the current count while the goal is unfinished and tells any listener to update.
/// Completion is current over target as floats, so finding 1 of 4 treasures gives 0.25.
/// </summary>
public class TreasureConditionData : BaseConditionData
{
    private int _targetCount;

    public TreasureConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib) :
        base(item, savedData, levelLib)
    {
        _targetCount = levelLib.ConditionElementsCount[CellElementLibrary.ID_TREASURE];
    }

    public override int TargetCount
    {
        get { return _targetCount; }
    }

    public override bool IsDone
    {
        get { return currentCount >= _targetCount; }
    }

    public override void CountByType(int typeId)
    {
        if (typeId == ConditionDataType.TREASURE) //точно там сокровище
        {
            if (!IsDone)
            {
                currentCount++;

                if (listener != null)
                {
                    listener.UpdateState(); //anim for score bar ico
                }
            }
        }
    }

    public override float CompletePercentage
    {
        get { return (float) currentCount / (float) _targetCount; }
    }
    
    public override string GetName()
    {
        return "Treasure";
    }
}
