/*
 * Spider goal variant that takes no level data, so its target and done state come from the base
 * class. Whole-spider events raise the base count, and leg events raise a separate counter that is
 * saved with the condition.
 */
using System;

public class SpiderCountableConditionData : BaseConditionData
{
    private const int SPIDER_LEG_COUNT = 8;
    private int _partialCount;

    public SpiderCountableConditionData(Condition item, ConditionItemSaveData? savedData) : base(item, savedData, null)
    {
        if (savedData != null)
        {
            _partialCount = savedData.Value.partialCount;
        }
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
        // Counts legs at eight per targeted spider and caps the result at 1. For example, a target
        // of 2 with 20 legs gives 20/16, which is reported as 1.
        get { return Math.Min((float) _partialCount / (TargetCount * SPIDER_LEG_COUNT), 1f); }
    }

    public override ConditionItemSaveData SaveToObject()
    {
        var result = base.SaveToObject();

        result.partialCount = _partialCount;

        return result;
    }
}
