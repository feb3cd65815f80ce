/// <summary>
/// Fog covering a cell. It blocks bricks, refuses swaps and lets nothing fall in or out, and it
/// registers with the field's fog manager on Init. Any single hit destroys it, whatever the hit
/// type or color. The hit tells the view listener and the fog manager, adds the library item's
/// points to the score and removes the fog from its cell.
/// </summary>
public class FogCED : BaseCellElementData, ICellFallModifier
{
    private FogManager _fogManager;
    
    public FogCED()
    {
      
    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        _fogManager = _field.fogManager;
        _parentCell.hasFog = true;
        _fogManager.Register(this);
        blocksBricks = true;
    }

    public override void OnRemovedFromCell()
    {
        // The cell's fog flag is recomputed from the cell rather than simply set to false.
        _parentCell.RefreshHasFog();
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

    public override bool TakeHit(int hitType, ColorLibItem hitColor)
    {
        if (listener != null)
        {
            listener.OnDestroyed();
        }

        _fogManager.OnFogDestroyed(this);
        
        _field.level.ChangeScore(_libItem.points); 
        _parentCell.RemoveElement(this);

        return true;
    }

    public override void Clear()
    {
        _fogManager.Unregister(this);
    }

    public override void OnChangeParentCell(CellData newCell)
    {
        // The old cell's flag is refreshed while _parentCell still points at it; reordering these
        // lines would refresh the new cell instead and leave the old flag stale.
        _parentCell.RefreshHasFog();
        newCell.hasFog = true;
        _parentCell = newCell;
    }
    
    public CellData ParentCell
    {
        get { return _parentCell; }
    }    
    
    public override CEDParamStruct SaveToObject()
    {
        var result = new CEDParamStruct
        {
            id = _libItem.id
        };
        return result;
    }
}
