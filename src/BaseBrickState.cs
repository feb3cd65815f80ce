/// <summary>
/// Common part of the brick states: the brick they belong to, the hits that destroy an ordinary
/// brick and the saved colour.
/// </summary>
public abstract class BaseBrickState : IBrickState
{
    protected BrickData _brick;

    public virtual void Load(BrickData brick, BrickParams param)
    {
        _brick = brick;
    }

    /// <summary>
    /// Most bricks do not care where they stand; caterpillars, locusts and runes do.
    /// </summary>
    public virtual void OnCellChanged()
    {
    }

    /// <summary>
    /// An ordinary brick blows on a destroying hit.
    /// </summary>
    public virtual void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (IsDestroyingHit(hitType))
        {
            Blow();
        }
    }

    /// <summary>
    /// Bricks that play each turn leave their actor manager here.
    /// </summary>
    public virtual void Clear()
    {
    }

    public virtual BrickStateSaveData SaveToObject()
    {
        return new BrickStateSaveData
        {
            color = _brick.color != null ? _brick.color.id : 0,
            isPregenerated = _brick.isPregenerated
        };
    }

    /// <summary>
    /// Matches, special bricks and boosts destroy a brick; the hit of a neighbouring match (MOVE)
    /// and a failed swap do not.
    /// </summary>
    protected static bool IsDestroyingHit(int hitType)
    {
        return hitType == HitType.MATCH || hitType == HitType.FORCE || hitType == HitType.Disco;
    }

    /// <summary>
    /// The cell of the brick, also while it falls (a falling brick is landed where it is going).
    /// </summary>
    protected CellData BrickCell
    {
        get { return _brick.FixedCell != null ? _brick.FixedCell : _brick.destCell; }
    }

    protected void Blow()
    {
        _brick.field.SimpleBlowBrick(_brick);
    }
}
