/// <summary>
/// Tracks a spider goal with two counters. SPIDER events advance the whole-spider count toward the
/// level's spider total, and that count decides IsDone. SPIDER_PARTIAL events advance a leg
/// counter, and only that counter drives the completion percentage. Neither counter moves once the
/// goal is done. The leg counter is restored from saved data when present and written back in
/// SaveToObject after the base fields. With 2 spiders the percentage is legs over 16, so 4 legs
/// gives 0.25.
/// </summary>
public class SpiderConditionData : BaseConditionData
{
    private const int SPIDER_LEG_COUNT = 8;
    private int _targetCount;
    private int _partialCount;

    public SpiderConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib) :
        base(item, savedData, levelLib)
    {
        _targetCount = levelLib.ConditionElementsCount[CellElementLibrary.ID_SPIDER];

        if (savedData != null)
        {
            _partialCount = savedData.Value.partialCount;
        }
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
        if (typeId == ConditionDataType.SPIDER)
        {
            if (!IsDone)
            {
                currentCount++;
            }
        }

        if (typeId == ConditionDataType.SPIDER_PARTIAL)
        {
            if (!IsDone)
            {
                _partialCount++;
            }
        }
    }

    public override float CompletePercentage
    {
        get { return (float) _partialCount / (float) (_targetCount * SPIDER_LEG_COUNT); }
    }
    
    public override string GetName()
    {
        return "Spider";
    }

    public override ConditionItemSaveData SaveToObject()
    {
        var result = base.SaveToObject();
        
        result.partialCount = _partialCount;

        return result;
    }
}
