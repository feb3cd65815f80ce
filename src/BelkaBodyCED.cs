/// <summary>
/// One cell of a belka's 3x3 block: no brick lies there, bricks fall past it, and it cannot be
/// swapped.
/// </summary>
public class BelkaBodyCED : BaseCellElementData, ICellFallModifier
{
    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        isFront = true;
        blocksBricks = true;
        parentCell.hasTransparentBody = true;
        parentCell.isFallThrough = true;
    }

    public override void OnRemovedFromCell()
    {
        _parentCell.hasTransparentBody = false;
        _parentCell.isFallThrough = false;
    }

    public bool TestIsAllowsBrickFallOut(bool diagonalMode)
    {
        return false;
    }

    public bool TestIsAllowsBrickFallIn(bool diagonalMode)
    {
        return false;
    }

    public override bool IsAllowSwap
    {
        get { return false; }
    }
}
