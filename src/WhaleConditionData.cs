/// <summary>
/// Tracks a whale goal whose target is the number of whale elements the level reports. Each WHALE
/// event adds one to the current count until that target is reached, and notifies any listener on
/// every increase. With 3 whales and 2 found, the completion percentage is about 0.67.
/// </summary>
public class WhaleConditionData : BaseConditionData
{
    private int _targetCount;

    public WhaleConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib) :
        base(item, savedData, levelLib)
    {
        _targetCount = levelLib.ConditionElementsCount[CellElementLibrary.ID_WHALE];
    }

    public override int TargetCount
    {
        get { return _targetCount; }
    }

    public override bool IsDone
    {
        get { return currentCount >= _targetCount; }
    }

    public override float CompletePercentage
    {
        get { return (float) currentCount / (float) _targetCount; }
    }

    public override void CountByType(int typeId)
    {
        if (typeId == ConditionDataType.WHALE) //точно там кит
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
    
    public override string GetName()
    {
        return "Whale";
    }
}
