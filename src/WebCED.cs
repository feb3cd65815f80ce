/*
 * A web of level 1 to 3 that adds a brick cover of that level to its cell, lets bricks fall in but
 * not out and refuses swaps. Hits lower the level and the last one removes the web; Cut removes it
 * at once and scores points times level.
 */
using System;

public class WebCED : BaseCellElementData, ICellFallModifier
{
    public int level;

    public WebCED()
    {
      
    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        
        _parentCell.hasWeb = true;
        
        level = param.level;
        // The level is clamped to 1–3; e.g. 0 becomes 1 and 5 becomes 3.
        level = Math.Max(1, Math.Min(3, level));

        _parentCell.AddBrickCover(level);
    }
    
    public override void OnRemovedFromCell()
    {
        _parentCell.hasWeb = false;
        // The cover and the flag set in Init are undone on removal.
        _parentCell.RemoveBrickCover();
    }
    
    #region ICellFallModifier     

    public bool TestIsAllowsBrickFallOut(bool diagonalMode)
    {
        return false;        
    }
    
    public bool TestIsAllowsBrickFallIn(bool diagonalMode)
    {
        return true;
    }

    #endregion ICellFallModifier

    public override bool IsAllowSwap
    {
        get { return false; }
    }

    public void Cut()
    {
        if (level > 0)
        {
            if (listener != null)
            {
                listener.OnDestroyed();
            }

            // E.g. level 3 with library points 10 scores 30.
            _parentCell.field.level.ChangeScore(_libItem.points * level);
            _parentCell.RemoveElement(this);
        }
    }    
    
    public override bool TakeHit(int hitType, ColorLibItem hitColor)
    {
        if (hitType == SwapType.SwapWrong)
        {
            // Wrong-swap hits report true yet leave the web as it is.
            return true;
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
            if (listener != null)
            {
                listener.OnDestroyed();
            }

            _parentCell.field.level.ChangeScore(_libItem.points);
            _parentCell.RemoveElement(this);
        }

        return true;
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
