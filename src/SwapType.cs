/// <summary>
/// Hits that come from a swap rather than from a match on the cell.
/// </summary>
public static class SwapType
{
    /// <summary>
    /// The hit a move sends to the cells beside a match (HitType.MOVE): blockers take it, while
    /// shells, shell leaves and spider legs ignore it and a web absorbs it.
    /// </summary>
    public const int SwapWrong = HitType.MOVE;
}
