using System.Collections.Generic;

/// <summary>
/// A match found on the board: its cells and their colour. A plain three in a line, an L/T shape
/// (two crossing lines, which makes a bomb) or a 2x2 square (whale levels) is a BaseMatchData; four
/// and five in a line are FourMatchData and FiveMatchData.
/// </summary>
public class BaseMatchData
{
    public List<CellData> cells;
    public ColorLibItem color;

    public BaseMatchData(List<CellData> cells, ColorLibItem color)
    {
        this.cells = cells;
        this.color = color;
    }

    /// <summary>
    /// The brick the match leaves behind in one of its cells, 0 for none: an L/T shape (five cells
    /// or more not in one line) makes a bomb.
    /// </summary>
    public virtual int SpecialBrickId
    {
        get { return cells.Count >= 5 ? BrickLibrary.ID_BOMB : 0; }
    }

    /// <summary>
    /// Four cells that are not four in a line form a square.
    /// </summary>
    public bool IsSquare
    {
        get { return GetType() == typeof(BaseMatchData) && cells.Count == 4; }
    }
}
