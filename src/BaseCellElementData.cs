/// <summary>
/// Runtime data of a thing that sits on a board cell (floor, shell, fog, portal ...). Made by
/// CellElementFactory from its element id, set up by Init and kept in CellData.elements until the
/// cell removes it (OnRemovedFromCell, then Clear).
/// </summary>
public abstract class BaseCellElementData
{
    public ICellElementView listener;
    /// <summary>
    /// Front elements are hit before the brick of their cell, back elements after it.
    /// </summary>
    public bool isFront;
    /// <summary>
    /// Set in Init, before CellData.AddElement counts it: no brick is filled into the cell.
    /// </summary>
    public bool blocksBricks;
    /// <summary>
    /// Hit order inside a cell, from the library item's position (highest first).
    /// </summary>
    public int layer;

    protected CellData _parentCell;
    protected FieldData _field;
    protected CellElementLibItem _libItem;
    protected bool _isPregenerated;

    /// <summary>
    /// Parts that their owner builds (spider bodies) come without an id, so they have no library
    /// item and stay on layer 0.
    /// </summary>
    public virtual void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        _parentCell = parentCell;
        _field = field;
        _isPregenerated = param.isPregenerated;
        _libItem = CellElementLibrary.Instance.GetItem(param.id);
        layer = _libItem != null ? _libItem.Layer : 0;
    }

    /// <summary>
    /// The snapshot the rewind spawns the element again from. By default only an element placed by
    /// the level is kept; parts that their owner spawns (legs, bodies) give null, since the owner
    /// builds them again.
    /// </summary>
    public virtual CEDParamStruct SaveToObject()
    {
        if (!_isPregenerated)
        {
            return null;
        }

        return new CEDParamStruct { id = _libItem.id, isPregenerated = true };
    }

    public virtual void OnRemovedFromCell()
    {
    }

    /// <summary>
    /// True when the hit stops here (CellData.TakeHit goes no further).
    /// </summary>
    public virtual bool TakeHit(int hitType, ColorLibItem hitColor)
    {
        return false;
    }

    public virtual bool IsAllowSwap
    {
        get { return true; }
    }

    /// <summary>
    /// Drops the references; it may run after the cell reference is gone (RotatorCED).
    /// </summary>
    public virtual void Clear()
    {
        listener = null;
        _field = null;
    }

    /// <summary>
    /// The element has been moved to another cell (CellData.TransferElementFrom).
    /// </summary>
    public virtual void OnChangeParentCell(CellData newCell)
    {
        _parentCell = newCell;
    }

    public CellData GetCell()
    {
        return _parentCell;
    }

    public int GetRow()
    {
        return _parentCell.row;
    }

    public int GetCol()
    {
        return _parentCell.col;
    }
}
