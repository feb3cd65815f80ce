/// <summary>
/// Holds a required cell, the cell to swap, and the needOne int arrays, stored as passed.
/// </summary>
public class TurnCombinationShift
{
	public Cell mustHave;

	public Cell swappingCell;

	public int[][] needOne;

	public TurnCombinationShift(int mustHaveRow, int mustHaveCol, int swappingCellRow, int swappingCellCol, int[][] targerNeedOne)
	{
		mustHave = new Cell(mustHaveRow, mustHaveCol);
		swappingCell = new Cell(swappingCellRow, swappingCellCol);
		needOne = targerNeedOne;
	}
}
