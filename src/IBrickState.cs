/// <summary>
/// Behaviour of one kind of brick. BrickData hands its hits and cell changes on to its state; a
/// state may also be an IActor (played each turn), an IFeedbacker or an ITransformableBrick.
/// </summary>
public interface IBrickState
{
    void Load(BrickData brick, BrickParams param);

    /// <summary>
    /// The brick has been fixed to a (new) cell.
    /// </summary>
    void OnCellChanged();

    void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch);

    /// <summary>
    /// The brick leaves the board.
    /// </summary>
    void Clear();

    BrickStateSaveData SaveToObject();
}
