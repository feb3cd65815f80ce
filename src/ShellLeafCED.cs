/*
 * A leaf cover whose level is at least 1 and which can hide a nut, taken from saved data or from a
 * pregenerated nut already on the cell. Hits other than wrong swaps lower the level, and the last
 * one removes the leaf and adds score. If the leaf held a nut and the field has a belkaManager,
 * that manager is fed with the cell.
 */
using System;

public class ShellLeafCED : BaseCellElementData
{
    public int level;
    public bool hasNut;
    
    public ShellLeafCED()
    {
      
    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        
        level = param.level;
        level = Math.Max(level, 1);
        // A saved true wins; otherwise the cell's pregenerated-nut flag decides.
        hasNut = param.hasNut ? param.hasNut : parentCell.hasPregeneratedNut;

        if (hasNut)
        {
            AddNut();
        }
        
        _parentCell.hasShellLeaf = true;
    }
    
    public void AddNut()
    {
        hasNut = true;
        _parentCell.hasNut = true;
    }
    
    public override bool TakeHit(int hitType, ColorLibItem hitColor)
    {
        if (hitType == SwapType.SwapWrong)
        {
            return false;
        }
        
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
            // The level drops to 0 on the destroying hit.
            level--;
            if (listener != null)
            {
                listener.OnDestroyed();
            }
            
            if (hasNut && _field.belkaManager != null)
            {
                _field.belkaManager.Feed(_parentCell);
            }

            _field.level.ChangeScore(_libItem.points);
            _parentCell.RemoveElement(this);
        }

        return true;
    }

    public override void OnRemovedFromCell()
    {
        _parentCell.hasShellLeaf = false;
        // Removing the leaf also clears the cell's nut flag that AddNut set.
        _parentCell.hasNut = false;
    }
    
    public override CEDParamStruct SaveToObject()
    {
        var result = new CEDParamStruct
        {
            id = _libItem.id,
            level = level,
            hasNut = hasNut
        };
        return result;
    }
}
