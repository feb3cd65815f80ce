/// <summary>
/// Like TurnCombinationShift but with two required cells, plus the swapping cell and the needOne
/// int arrays, which are stored as passed without copying.
/// </summary>
public class TurnSquareCombinationShift
{
	public Cell mustHave1;

	public Cell mustHave2;

	public Cell swappingCell;

	public int[][] needOne;

	public TurnSquareCombinationShift(int mustHaveRow1, int mustHaveCol1, int mustHaveRow2, int mustHaveCol2, int swappingCellRow, int swappingCellCol, int[][] targetNeedOne)
	{
		mustHave1 = new Cell(mustHaveRow1, mustHaveCol1);
		mustHave2 = new Cell(mustHaveRow2, mustHaveCol2);
		swappingCell = new Cell(swappingCellRow, swappingCellCol);
		needOne = targetNeedOne;
	}
}
