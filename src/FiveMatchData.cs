using System.Collections.Generic;

/// <summary>
/// Five or more in a line: leaves a colour bomb.
/// </summary>
public class FiveMatchData : BaseMatchData
{
    public FiveMatchData(List<CellData> cells, ColorLibItem color) : base(cells, color)
    {
    }

    public override int SpecialBrickId
    {
        get { return BrickLibrary.ID_COLOR_BOMB; }
    }
}
