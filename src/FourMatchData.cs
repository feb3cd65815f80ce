using System.Collections.Generic;

/// <summary>
/// Four in a line: leaves a line brick, running across the match (a match along a row makes a
/// vertical line).
/// </summary>
public class FourMatchData : BaseMatchData
{
    public bool isHorizontal;

    public FourMatchData(List<CellData> cells, ColorLibItem color, bool isHorizontal) : base(cells, color)
    {
        this.isHorizontal = isHorizontal;
    }

    public override int SpecialBrickId
    {
        get { return BrickLibrary.ID_LINE; }
    }
}
