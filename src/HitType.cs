/// <summary>
/// Kinds of hit passed to CellData.TakeHit, BrickData.TakeHit and the cell elements.
/// MATCH hits the cells of a match (with the match colour), MOVE the cells next to a match,
/// FORCE comes from special bricks and boosts (callers also pass the literal 3), Disco is the
/// colour bomb hit of the debug key.
/// </summary>
public static class HitType
{
    public const int MATCH = 1;
    public const int MOVE = 2;
    public const int FORCE = 3;
    public const int Disco = 4;
}
