/// <summary>
/// A cell element that changes how bricks fall out of and into its cell; the cell ANDs the
/// answers of all its modifiers (CellData.UpdateModifiersCache).
/// </summary>
public interface ICellFallModifier
{
    bool TestIsAllowsBrickFallOut(bool diagonalMode);

    bool TestIsAllowsBrickFallIn(bool diagonalMode);
}
