/// <summary>
/// One body part of a spider. It fronts its cell, makes the cell fall-through, blocks bricks, lets
/// nothing fall in or out and refuses swaps. Hits are absorbed without effect, and the part leaves
/// its cell through Die, which its SpiderCED calls.
/// </summary>
public class SpiderBodyCED : BaseCellElementData, ICellFallModifier
{
    public SpiderBodyCED()
    {

    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        
        isFront = true;
        parentCell.hasSpiderBody = true;
        parentCell.isFallThrough = true;
        blocksBricks = true;
        
        // The cover added here is removed again in OnRemovedFromCell, together with both flags.
        _parentCell.AddBrickCover(0);
    }
    
    public override void OnRemovedFromCell()
    {
        _parentCell.hasSpiderBody = false;
        _parentCell.isFallThrough = false;
        _parentCell.RemoveBrickCover();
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

    public void Die()
    {
        _parentCell.RemoveElement(this);
    }

    public override bool TakeHit(int hitType, ColorLibItem hitColor)
    {
        return true;
    }
}
