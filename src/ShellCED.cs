/*
 * A shell whose level is at least 1. It loses one level per hit and is destroyed by the hit that
 * finds it at level 1, which adds score and counts a Shell condition.
 */
using System;

public class ShellCED : BaseCellElementData
{
    public int level;
    
    public ShellCED()
    {
      
    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        
        level = param.level;
        level = Math.Max(level, 1);

        _parentCell.hasShell = true;
    }

    public override bool TakeHit(int hitType, ColorLibItem hitColor)
    {
        if (hitType == SwapType.SwapWrong)
        {
            // Wrong-swap hits leave the shell untouched and report false.
            return false;
        }
        
        // E.g. level 3 needs three hits: 3→2, 2→1, then removal.
        if (level > 1)
        {
            level--;
            if (listener != null)
            {
                listener.OnElementSpecificDataChanged();
            }
        }
        else
        {
            // The listener hears of the destruction before the element leaves its cell.
            if (listener != null)
            {
                listener.OnDestroyed();
            }

            _field.level.ChangeScore(_libItem.points);
            _field.level.conditionManager.CountByType(ConditionType.Shell);
            _parentCell.RemoveElement(this);
        }

        return true;
    }

    public override void OnRemovedFromCell()
    {
        _parentCell.hasShell = false;
    }
    
    public override CEDParamStruct SaveToObject()
    {
        var result = new CEDParamStruct
        {
            id = _libItem.id,
            level = level
        };
        return result;
    }
}
