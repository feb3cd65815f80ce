/// <summary>
/// Tracks a goal of clearing shells. The target is the level's count of plain shells plus colored
/// shells. Each SHELL event raises the current count by one until the target is reached, and
/// notifies any listener. Completion is current over target, so with 3 plain and 2 colored shells,
/// 2 cleared gives 0.4.
/// </summary>
public class ShellConditionData : BaseConditionData
{
    private int _targetCount;

    public ShellConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib) :
        base(item, savedData, levelLib)
    {
        _targetCount = levelLib.ConditionElementsCount[CellElementLibrary.ID_SHELL] + levelLib.ConditionElementsCount[CellElementLibrary.ID_COLOR_SHELL];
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
        if (typeId == ConditionDataType.SHELL)
        {
            if (!IsDone)
            {
                currentCount++;

                if (listener != null)
                {
                    listener.UpdateState();
                }
            }
        }
    }

    public override float CompletePercentage
    {
        get { return (float) currentCount / (float) TargetCount; }
    }
    
    public override string GetName()
    {
        return "Shell";
    }
}
