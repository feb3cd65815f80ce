/*
 * Each of three tutorials fills the inherited column and row cell lists with fixed board cells,
 * then hands them to the base preparation; in every case the two lists share exactly one cell.
 */
using UnityEngine;

public class BombBrickCombinationTutorial : MatchCombinationTutorial
{
    public BombBrickCombinationTutorial(TutorialLibItem tutorial, int levelId) : base(tutorial, levelId)
    {
    }

    protected override void PrepareCombinationCells()
    {
        // The column run changes the first coordinate from 2 to 5 at 7, and the row run holds 3
        // across 7 to 9, so they cross at (3, 7).
        _colCells.Add(new Cell(2, 7));
        _colCells.Add(new Cell(3, 7));
        _colCells.Add(new Cell(4, 7));
        _colCells.Add(new Cell(5, 7));
        _rowCells.Add(new Cell(3, 7));
        _rowCells.Add(new Cell(3, 8));
        _rowCells.Add(new Cell(3, 9));

        // Runs after the adds so the base sees all seven cells.
        base.PrepareCombinationCells();
    }
}

public class ColorBombBrickCombinationTutorial : MatchCombinationTutorial
{
    public ColorBombBrickCombinationTutorial(TutorialLibItem tutorial, int levelId) : base(tutorial, levelId)
    {
    }

    protected override void PrepareCombinationCells()
    {
        // Crossing cell is (4, 2): two column cells, five row cells.
        _colCells.Add(new Cell(4, 2));
        _colCells.Add(new Cell(5, 2));
        _rowCells.Add(new Cell(4, 0));
        _rowCells.Add(new Cell(4, 1));
        _rowCells.Add(new Cell(4, 2));
        _rowCells.Add(new Cell(4, 3));
        _rowCells.Add(new Cell(4, 4));

        base.PrepareCombinationCells();
    }
}

public class LineBrickCombinationTutorial : MatchCombinationTutorial
{
    public LineBrickCombinationTutorial(TutorialLibItem tutorial, int levelId) : base(tutorial, levelId)
    {
    }

    protected override void PrepareCombinationCells()
    {
        // Crossing cell is (3, 7).
        _colCells.Add(new Cell(2, 7));
        _colCells.Add(new Cell(3, 7));
        _rowCells.Add(new Cell(3, 5));
        _rowCells.Add(new Cell(3, 6));
        _rowCells.Add(new Cell(3, 7));
        _rowCells.Add(new Cell(3, 8));

        base.PrepareCombinationCells();
    }
}
