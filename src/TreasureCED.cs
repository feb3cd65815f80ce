/*
 * A treasure chest that blocks bricks, swaps and falls and holds a level and a count, both
 * defaulting to 1. Hits lower the level. The last hit schedules one Treasure condition count per
 * unit of count on the level's timeline, spread over time. It then locks the cell briefly, adds
 * score, hands the schedule to treasureListener and removes the chest.
 */
using System;

public class TreasureCED : BaseCellElementData, ICellFallModifier
{
    private const int FLYOUT_DELAY = 200;
    private const int LOCK_DURATION = 300;
    private const int MIN_FLYOUT_DURATION = 150;
    private const float TIME_VARIANCE = 0.1f;
    
    public ITreasureListener treasureListener;
    
    private int _count;
    private int _level;

    public TreasureCED()
    {

    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        blocksBricks = true;
        
        _count = param.conditionCount != 0 ? param.conditionCount : 1;
        _level = param.level != 0 ? param.level: 1;
        _parentCell.hasTreasure = true;
    }

    #region ICellFallModifier     

    public bool TestIsAllowsBrickFallOut(bool diagonalMode)
    {
        return false;        
    }

    public bool TestIsAllowsBrickFallIn(bool diagonalMode)
    {
        return false;
    }

    #endregion ICellFallModifier

    public override bool IsAllowSwap
    {
        get { return false; }
    }

    public int Count
    {
        get { return _count; }
    }

    public int Level
    {
        get { return _level; }
    }

    public override bool TakeHit(int hitType, ColorLibItem hitColor)
    {
        if (_level > 1)
        {
            _level--;

            if (listener != null)
            {
                listener.OnElementSpecificDataChanged();
            }
        }
        else
        {
            if (listener != null)
            {
                listener.OnDestroyed();
            }

            // The spread grows slowly with count: 150 × count^0.2, about 198 for a count of 4.
            double timeMultiplier = MIN_FLYOUT_DURATION * Math.Pow(_count, 0.2f);

            var releaseTimings = new System.Collections.Generic.List<int>();
            
            for (int idx = 0; idx < _count; idx++)
            {
               
                // E.g. count 4, idx 2 and random factor 1.0 give 200 + (int)(198 × 2 / 4) = 298.
                // Index 0 always gives 200, and the factor varies by ±10%.
                int time = FLYOUT_DELAY + (int)(timeMultiplier * idx * UnityEngine.Random.Range(1.0f - TIME_VARIANCE, 1.0f + TIME_VARIANCE) / _count);
                releaseTimings.Add(time);

                // Copied to a local for the lambda to capture.
                FieldData field = _field;

                _field.level.timeLineManager.Add(time, (param) =>
                {
                    // Each scheduled call counts the condition type passed in as param[0].
                    field.level.conditionManager.CountByType((int)param[0]);
                }, ConditionType.Treasure);
            }

            // The cell stays locked for 300 while the chest opens.
            _field.fallManager.SetCellLockTimeout(_parentCell, LOCK_DURATION, "treasure is opening");

            _field.level.ChangeScore(_libItem.points);
            
            if (treasureListener != null)
            {
                // Receives the same release times used to schedule the counts.
                treasureListener.OnTreasureRelease(releaseTimings);
            }
            
            _parentCell.RemoveElement(this);
        }

        return true;
    }

    public override void OnRemovedFromCell()
    {
        _parentCell.hasTreasure = false;
    }
    
    public override CEDParamStruct SaveToObject()
    {
        var result = new CEDParamStruct
        {
            id = _libItem.id,
            level = Level,
            conditionCount = _count
        };
        return result;
    }
}
