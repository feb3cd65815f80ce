/// <summary>
/// Timer bomb goal that adds one to the current count for each TIMER_BOMB event while the goal is
/// not done. Target, completion and done state are left to the base class.
/// </summary>
public class TimerBombConditionData : BaseConditionData
{
    private int _targetCount;

    public TimerBombConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib) :
        base(item, savedData, levelLib)
    {
    }

    public override void CountByType(int typeId)
    {
        if (typeId == ConditionDataType.TIMER_BOMB)
        {
            if (!IsDone)
            {
                currentCount++;
            }
        }
    }
    
    public override string GetName()
    {
        return "TimerBomb";
    }
}
