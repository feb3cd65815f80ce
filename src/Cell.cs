using System;

/// <summary>
/// A board position (row, col) without the cell's state; used by the move search patterns, the
/// swap allow-list and the tutorial data.
/// </summary>
[Serializable]
public struct Cell
{
    public int row;
    public int col;

    public Cell(int row, int col)
    {
        this.row = row;
        this.col = col;
    }
}
