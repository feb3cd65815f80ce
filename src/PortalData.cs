/// <summary>
/// Pairs an entrance cell with an exit cell, plus an open/closed flag.
/// </summary>
public sealed class PortalData
{
    public CellData inCell;
    public CellData outCell;
    public bool isClosed;
}
