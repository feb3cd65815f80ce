/*
 * Scans the board for every swap the player could make and keeps the results as a MoveData list.
 * Match moves come from fixed offset patterns around each coloured anchor brick, plus square
 * patterns when the rules manager allows them. Combo and swipe moves come from adjacent special
 * bricks, and matches with the same swap pair are then merged. AvailableMoves rescans on each
 * read, while HasAvailableMoves, NumberOfAvailableMoves and FindAvailableSwapMove only read the
 * last scan, so a scan must run after the board changes. Init must come before any scan.
 */
using System.Collections.Generic;

public class SwapSearchManager
{
    private FieldData _field;
    private int _rowCount;
    private int _colCount;
    private CellData[][] _matrix;

    private List<MoveData> _availableMoves;

    public SwapSearchManager()
    {
    }

    public void Init(FieldData field)
    {
        _field = field;
        // The board size is fixed here at 8 rows by 12 columns. _matrix is indexed [row][col], and
        // every cell in that range must exist.
        _rowCount = 8;
        _colCount = 12;
        _matrix = _field.cellRows;
        _availableMoves = new List<MoveData>();
    }

    public void RefreshMoves()
    {
        _availableMoves = new List<MoveData>();

        for (int row = 0; row < _rowCount; row++)
        {
            for (int col = 0; col < _colCount; col++)
            {
                CellData cell = _matrix[row][col];

                // Coloured bricks not under a fly anchor match patterns; every brick, coloured or
                // not, is tried for combos.
                if (cell.fixedBrick != null)
                {
                    if (cell.fixedBrick.isColored && !cell.hasFly)
                    {
                        AddFromMatchPatterns(cell);
                    }

                    AddFromComboPatterns(cell);
                }
            }
        }

        MergeAvailableMoves();
    }

    /// <summary>
    /// removingMoves holds the moves being kept. Each match is merged into the first kept match
    /// with the same primary and secondary cells, and only unmerged moves stay in the list. The
    /// same swap can be found from more than one anchor or needOne cell, and merging collapses
    /// these into one move whose cells are their union.
    /// </summary>
    private void MergeAvailableMoves()
    {
        if (_availableMoves.Count <= 1)
        {
            return;
        }

        List<MoveData> removingMoves = new List<MoveData>();
        foreach (var move1 in _availableMoves)
        {
            bool isMergeAttempted = false;
            if (move1.type == MoveData.TYPE_MATCH)
            {
                foreach (var move2 in removingMoves)
                {
                    if (move2.type == MoveData.TYPE_MATCH &&
                        move2.primarySwapCell == move1.primarySwapCell &&
                        move2.secondarySwapCell == move1.secondarySwapCell)
                    {
                        move2.Merge(move1);
                        isMergeAttempted = true;
                        break;
                    }
                }
            }

            if (!isMergeAttempted)
            {
                removingMoves.Add(move1);
            }
        }

        _availableMoves = removingMoves;
    }

    /// <summary>
    /// Each match shift, relative to the anchor cell, names a cell that must share the anchor's
    /// colour and the cell that receives the swap. It also lists needOne [row, col] offsets where a
    /// same-coloured swappable brick may come from, and each needOne hit becomes its own move.
    /// </summary>
    private static readonly TurnCombinationShift Shifts1 = new TurnCombinationShift(
        0, 1,
        0, -1,
        new int[][]
        {
            new int[] {0, -2},
            new int[] {-1, -1},
            new int[] {1, -1},
        }
    );

    private static readonly TurnCombinationShift Shifts2 = new TurnCombinationShift(
        0, -1,
        0, 1,
        new int[][]
        {
            new int[] {0, 2},
            new int[] {1, 1},
            new int[] {-1, 1},
        }
    );

    private static readonly TurnCombinationShift Shifts3 = new TurnCombinationShift(
        1, 0,
        -1, 0,
        new int[][]
        {
            new int[] {-1, 1},
            new int[] {-2, 0},
            new int[] {-1, -1},
        }
    );

    private static readonly TurnCombinationShift Shifts4 = new TurnCombinationShift(
        -1, 0,
        1, 0,
        new int[][]
        {
            new int[] {1, 1},
            new int[] {2, 0},
            new int[] {1, -1},
        }
    );

    /// <summary>
    /// Shifts5 and Shifts6 list only two needOne offsets each, where the others list three.
    /// </summary>
    private static readonly TurnCombinationShift Shifts5 = new TurnCombinationShift(
        0, 2,
        0, 1,
        new int[][]
        {
            new int[] {1, 1},
            new int[] {-1, 1},
        }
    );

    private static readonly TurnCombinationShift Shifts6 = new TurnCombinationShift(
        2, 0,
        1, 0,
        new int[][]
        {
            new int[] {1, 1},
            new int[] {1, -1},
        }
    );

    private static readonly TurnCombinationShift[] TurnCombinationShifts = new TurnCombinationShift[]
    {
        Shifts1,
        Shifts2,
        Shifts3,
        Shifts4,
        Shifts5,
        Shifts6,
    };

    /// <summary>
    /// Square shifts add a second must-have cell, are used only when AllowSquareMatches is true,
    /// and produce five-cell moves.
    /// </summary>
    private static readonly TurnSquareCombinationShift SqShifts1 = new TurnSquareCombinationShift(1, 0, 1, 1, 0, 1, new int[][]
    {
        new int[] {-1, 1},
        new int[] {0, 2},
    });

    private static readonly TurnSquareCombinationShift SqShifts2 = new TurnSquareCombinationShift(1, 0, 0, 1, 1, 1, new int[][]
    {
        new int[] {2, 1},
        new int[] {1, 2},
    });

    private static readonly TurnSquareCombinationShift SqShifts3 = new TurnSquareCombinationShift(0, 1, 1, 1, 1, 0, new int[][]
    {
        new int[] {1, -1},
        new int[] {2, 0},
    });

    private static readonly TurnSquareCombinationShift SqShifts4 = new TurnSquareCombinationShift(-1, 0, 0, -1, -1, -1, new int[][]
    {
        new int[] {-2, -1},
        new int[] {-1, -2},
    });

    private static readonly TurnSquareCombinationShift[] TurnSquareCombinationShifts = new TurnSquareCombinationShift[]
    {
        SqShifts1,
        SqShifts2,
        SqShifts3,
        SqShifts4,
    };


    private void AddFromMatchPatterns(CellData cell)
    {
        foreach (var shift in TurnCombinationShifts)
        {
            AddFromPattern(cell, shift.mustHave, shift.swappingCell, shift.needOne);
        }

        if (_field.level.rulesManager.AllowSquareMatches)
        {
            foreach (var shift in TurnSquareCombinationShifts)
            {
                AddFromSquarePattern(cell, shift.mustHave1, shift.mustHave2, shift.swappingCell, shift.needOne);
            }
        }
    }

    /// <summary>
    /// Checks run in order: the swap target must be on the board and swappable, and the must-have
    /// cell on the board with the anchor's colour. None of the three cells may have a fly, and the
    /// target may not hold a preswap-reacting brick. Any failure ends the pattern with no move.
    /// </summary>
    private void AddFromPattern(CellData cell, Cell mustHaveShifts, Cell swappingCellShifts, int[][] needOne)
    {
        // Example: an anchor in row 7 with a row offset of +1 lands on row 8, outside the 8-row
        // board, so the pattern is skipped.
        if (!IsWithinField(cell.row + swappingCellShifts.row, cell.col + swappingCellShifts.col))
        {
            return;
        }

        CellData swappingCell = _matrix[cell.row + swappingCellShifts.row][cell.col + swappingCellShifts.col];

        if (!_field.swapManager.IsAllowedToSwap(swappingCell))
        {
            return;
        }

        if (!IsWithinField(cell.row + mustHaveShifts.row, cell.col + mustHaveShifts.col))
        {
            return;
        }

        CellData mustHaveCell = _matrix[cell.row + mustHaveShifts.row][cell.col + mustHaveShifts.col];
        if (mustHaveCell.fixedBrick == null ||
            !mustHaveCell.fixedBrick.isColored ||
            mustHaveCell.fixedBrick.color != cell.fixedBrick.color)
        {
            return;
        }

        if (mustHaveCell.hasFly || cell.hasFly || swappingCell.hasFly || (swappingCell.fixedBrick != null && swappingCell.fixedBrick.reactsToPreswap))
        {
            return;
        }

        // Each needOne cell is tested on its own and a failure skips only that cell, so one
        // pattern can yield up to three moves.
        foreach (var needOneShift in needOne)
        {
            if (!IsWithinField(cell.row + needOneShift[0], cell.col + needOneShift[1]))
            {
                continue;
            }

            CellData needOneCell = _matrix[cell.row + needOneShift[0]][cell.col + needOneShift[1]];

            if (!_field.swapManager.IsAllowedToSwap(needOneCell))
            {
                continue;
            }

            if (needOneCell.fixedBrick == null || needOneCell.fixedBrick.color != cell.fixedBrick.color)
            {
                continue;
            }

            // Cell order matters: MoveData takes index 0 as the primary swap cell and index 3 as
            // the secondary, so the needOne cell swaps with the target cell.
            _availableMoves.Add(new MoveData(new List<CellData> {needOneCell, cell, mustHaveCell, swappingCell}, MoveData.TYPE_MATCH));
        }
    }

    /// <summary>
    /// Same checks as AddFromPattern but with two must-have cells; their fly test sits inside their
    /// colour checks.
    /// </summary>
    private void AddFromSquarePattern(CellData cell, Cell mustHaveShifts1, Cell mustHaveShifts2, Cell swappingCellShifts, int[][] needOne)
    {
        if (!IsWithinField(cell.row + swappingCellShifts.row, cell.col + swappingCellShifts.col))
        {
            return;
        }

        CellData swappingCell = _matrix[cell.row + swappingCellShifts.row][cell.col + swappingCellShifts.col];

        if (!_field.swapManager.IsAllowedToSwap(swappingCell))
        {
            return;
        }

        if (cell.hasFly || swappingCell.hasFly || (swappingCell.fixedBrick != null && swappingCell.fixedBrick.reactsToPreswap))
        {
            return;
        }

        CellData mustHaveCell1;
        {
            if (!IsWithinField(cell.row + mustHaveShifts1.row, cell.col + mustHaveShifts1.col))
            {
                return;
            }

            mustHaveCell1 = _matrix[cell.row + mustHaveShifts1.row][cell.col + mustHaveShifts1.col];
            if (mustHaveCell1.fixedBrick == null ||
                !mustHaveCell1.fixedBrick.isColored ||
                mustHaveCell1.fixedBrick.color != cell.fixedBrick.color ||
                mustHaveCell1.hasFly)
            {
                return;
            }
        }

        CellData mustHaveCell2;
        {
            if (!IsWithinField(cell.row + mustHaveShifts2.row, cell.col + mustHaveShifts2.col))
            {
                return;
            }

            mustHaveCell2 = _matrix[cell.row + mustHaveShifts2.row][cell.col + mustHaveShifts2.col];
            if (mustHaveCell2.fixedBrick == null ||
                !mustHaveCell2.fixedBrick.isColored ||
                mustHaveCell2.fixedBrick.color != cell.fixedBrick.color ||
                mustHaveCell2.hasFly)
            {
                return;
            }
        }

        foreach (var needOneShift in needOne)
        {
            if (!IsWithinField(cell.row + needOneShift[0], cell.col + needOneShift[1]))
            {
                continue;
            }

            CellData needOneCell = _matrix[cell.row + needOneShift[0]][cell.col + needOneShift[1]];

            if (!_field.swapManager.IsAllowedToSwap(needOneCell))
            {
                continue;
            }

            if (needOneCell.fixedBrick == null || needOneCell.fixedBrick.color != cell.fixedBrick.color)
            {
                continue;
            }

            // The swap target stays at index 3 and the second must-have goes last, so MoveData
            // still finds both swap cells.
            _availableMoves.Add(new MoveData(new List<CellData> {needOneCell, cell, mustHaveCell1, swappingCell, mustHaveCell2}, MoveData.TYPE_MATCH));
        }
    }

    private void AddFromComboPatterns(CellData cell)
    {
        if (!_field.swapManager.IsAllowedToSwap(cell))
        {
            return;
        }

        // shiftX moves columns and shiftY rows. The first rule that fits adds one move and
        // returns. A boomerang or pie next to a destructible brick gives a swipe, and a colour
        // bomb next to any coloured brick or a swissknife next to a simple brick gives a combo.
        // Only when checkSpecialCombos is set, two specials drawn from colour bomb, bomb and line
        // give a combo.
        System.Action<int, int, bool> TryToCombo = (shiftX, shiftY, checkSpecialCombos) =>
        {
            if (IsWithinField(cell.row + shiftY, cell.col + shiftX))
            {
                CellData secondarySwapCell = _matrix[cell.row + shiftY][cell.col + shiftX];
                if (_field.swapManager.IsAllowedToSwap(secondarySwapCell))
                {
                    if (cell.fixedBrick == null || secondarySwapCell.fixedBrick == null)
                    {
                        return;
                    }

                    if (cell.fixedBrick.State is BoomerangBrickState || cell.fixedBrick.State is PieBrickState)
                    {
                        // With an indestructible neighbour, a boomerang or pie falls through to
                        // the other rules.
                        if (!secondarySwapCell.fixedBrick.isIndestructible)
                        {
                            _availableMoves.Add(new MoveData(new List<CellData> {cell, null, null, secondarySwapCell}, MoveData.TYPE_SWIPE));
                            return;
                        }
                    }

                    if (cell.fixedBrick.State is ColorBombBrickState && secondarySwapCell.fixedBrick.isColored)
                    {
                        _availableMoves.Add(new MoveData(new List<CellData> {cell, null, null, secondarySwapCell}, MoveData.TYPE_COMBO));
                        return;
                    }
                    
                    if (cell.fixedBrick.State is SwissknifeBrickState && secondarySwapCell.fixedBrick.State is SimpleBrickState)
                    {
                        _availableMoves.Add(new MoveData(new List<CellData> {cell, null, null, secondarySwapCell}, MoveData.TYPE_COMBO));
                        return;
                    }
                    
                    if (checkSpecialCombos)
                    {
                        if ((cell.fixedBrick.State is ColorBombBrickState || cell.fixedBrick.State is BombBrickState || cell.fixedBrick.State is LineBrickState) &&
                            (secondarySwapCell.fixedBrick.State is ColorBombBrickState || secondarySwapCell.fixedBrick.State is BombBrickState || secondarySwapCell.fixedBrick.State is LineBrickState))
                        {
                            _availableMoves.Add(new MoveData(new List<CellData> {cell, null, null, secondarySwapCell}, MoveData.TYPE_COMBO));
                            return;
                        }
                    }
                }
            }
        };

        // The special-pair rule runs only toward the higher column and the higher row, so a pair
        // caught by that rule alone is recorded from only one of its cells. The one-sided rules
        // are tried in all four directions.
        TryToCombo(1, 0, true);
        TryToCombo(0, 1, true);
        TryToCombo(-1, 0, false);
        TryToCombo(0, -1, false);
    }

    public bool HasAvailableMoves()
    {
        return _availableMoves.Count > 0;
    }

    public int NumberOfAvailableMoves => _availableMoves.Count;

    private bool IsWithinField(int row, int col)
    {
        return row >= 0 && row < _rowCount && col >= 0 && col < _colCount;
    }

    /// <summary>
    /// Rescans on every read and returns the internal list, so callers share it until the next scan
    /// replaces it.
    /// </summary>
    public List<MoveData> AvailableMoves
    {
        get
        {
            RefreshMoves();
            return _availableMoves;
        }
    }

    /// <summary>
    /// Searches only match moves in the last scan's results, without rescanning. The pair is
    /// ordered, so passing primary and secondary the other way round finds nothing.
    /// </summary>
    public MoveData FindAvailableSwapMove(CellData primaryCell, CellData secondaryCell)
    {
        foreach (var m in _availableMoves)
        {
            if (m.primarySwapCell == primaryCell && m.secondarySwapCell == secondaryCell && m.type == MoveData.TYPE_MATCH)
            {
                return m;
            }
        }

        return null;
    }
}
