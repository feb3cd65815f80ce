/*
 * Describes one move found on the board: its kind (match, combo or swipe), the cells involved and
 * the two cells whose bricks swap. The swap search builds it and may merge same-swap matches into
 * it. ShowHint drives brick hint animations and GetExplosive lists a combo's blast cells.
 * MatchOrder and CompareByRank rank matches by the shape they would form around the secondary swap
 * cell.
 */
using System.Collections.Generic;

public class MoveData
{
    public const string TAG_QUAD = "quad";

    public const int TYPE_MATCH = 0;
    public const int TYPE_COMBO = 1;
    public const int TYPE_SWIPE = 2;

    public string tag;
    public int type; /* 0 - match, 1 - combo, 2 - swipe */

    public List<CellData> cells;

    public CellData primarySwapCell;
    public CellData secondarySwapCell;

    public float conditionRating;

    public int score = -1;
    public int totalScore = -1;
    public int appxRating;
    public int gemBlow;
    
    private int _matchOrder = -1;

    /// <summary>
    /// cells needs at least four entries: cells[0] becomes the primary swap cell and cells[3] the
    /// secondary. The swap search passes the needOne cell first and the swap target fourth, and
    /// combo and swipe moves pass nulls in slots 1 and 2.
    /// </summary>
    public MoveData(List<CellData> cells, int type, string tag = null)
    {
        this.type = type;
        this.tag = tag;
        this.cells = cells;

        primarySwapCell = cells[0];
        secondarySwapCell = cells[3];
    }

    public void ShowHint()
    {
        // Combos blink both swap bricks and swipes blink only the primary; neither uses the
        // directional hints below.
        if (type == TYPE_COMBO)
        {
            if (primarySwapCell != null && primarySwapCell.fixedBrick != null)
            {
                primarySwapCell.fixedBrick.ShowHint(HintType.Blink);
            }

            if (secondarySwapCell != null && secondarySwapCell.fixedBrick != null)
            {
                secondarySwapCell.fixedBrick.ShowHint(HintType.Blink);
            }

            return;
        }

        if (type == TYPE_SWIPE)
        {
            if (primarySwapCell != null && primarySwapCell.fixedBrick != null)
            {
                primarySwapCell.fixedBrick.ShowHint(HintType.Blink);
            }

            return;
        }


        // For matches, the shape is judged from the first four cells only, even after Merge has
        // appended more. Every listed cell except the secondary gets a directional hint, and the
        // secondary gets centralCellHintType last.
        HintType centralCellHintType;
        if (cells[0].col == cells[1].col && cells[1].col == cells[2].col && cells[2].col == cells[3].col)
        {
            centralCellHintType = HintType.SecondaryCenterV;
            for (int i = 0; i < cells.Count; i++)
            {
                if (cells[i] != secondarySwapCell && cells[i] != null && cells[i].fixedBrick != null)
                {
                    // Example: with the secondary at row 4, a cell at row 5 gets SecondaryTop and
                    // one at row 3 gets SecondaryBottom.
                    var hintType = (cells[i].row > secondarySwapCell.row ? HintType.SecondaryTop : HintType.SecondaryBottom);
                    cells[i].fixedBrick.ShowHint(hintType, true);
                }
            }
        }
        else if (cells[0].row == cells[1].row && cells[1].row == cells[2].row && cells[2].row == cells[3].row)
        {
            centralCellHintType = HintType.SecondaryCenterH;
            for (int i = 0; i < cells.Count; i++)
            {
                if (cells[i] != secondarySwapCell && cells[i] != null && cells[i].fixedBrick != null)
                {
                    var hintType = (cells[i].col > secondarySwapCell.col ? HintType.SecondaryLeft : HintType.SecondaryRight);
                    cells[i].fixedBrick.ShowHint(hintType, true);
                }
            }
        }
        else
        {
            // Otherwise the shape bends. The swap axis is horizontal when both swap cells share a
            // row, and the central hint comes from comparing their columns: primary col 6 and
            // secondary col 5 give PrimaryRight.
            if (primarySwapCell.row == secondarySwapCell.row)
            {
                centralCellHintType = (primarySwapCell.col > secondarySwapCell.col ? HintType.PrimaryRight : HintType.PrimaryLeft);
            }
            else
            {
                centralCellHintType = (primarySwapCell.row > secondarySwapCell.row ? HintType.PrimaryBottom : HintType.PrimaryTop);
            }

            for (int i = 0; i < cells.Count; i++)
            {
                if (cells[i] != secondarySwapCell && cells[i] != null && cells[i].fixedBrick != null)
                {
                    HintType hintType;
                    // In a row swap, cells with a higher column index than the secondary get
                    // PrimaryLeft and lower ones get PrimaryRight. Cells in its column get a
                    // Secondary hint chosen by the primary's side. Column swaps mirror this with
                    // rows.
                    if (primarySwapCell.row == secondarySwapCell.row)
                    {
                        if (cells[i].col > secondarySwapCell.col)
                        {
                            hintType = HintType.PrimaryLeft;
                        }
                        else if (cells[i].col < secondarySwapCell.col)
                        {
                            hintType = HintType.PrimaryRight;
                        }
                        else
                        {
                            hintType = (primarySwapCell.col > secondarySwapCell.col ? HintType.SecondaryRight : HintType.SecondaryLeft);
                        }
                    }
                    else
                    {
                        if (cells[i].row > secondarySwapCell.row)
                        {
                            hintType = HintType.PrimaryTop;
                        }
                        else if (cells[i].row < secondarySwapCell.row)
                        {
                            hintType = HintType.PrimaryBottom;
                        }
                        else
                        {
                            hintType = (primarySwapCell.row > secondarySwapCell.row ? HintType.SecondaryBottom : HintType.SecondaryTop);
                        }
                    }

                    cells[i].fixedBrick.ShowHint(hintType, true);
                }
            }
        }

        if (secondarySwapCell != null && secondarySwapCell.fixedBrick != null)
        {
            secondarySwapCell.fixedBrick.ShowHint(centralCellHintType);
        }
    }

    /// <summary>
    /// Lazy iterator that yields nothing for non-combo moves. For combos both swap cells come
    /// first, and only then are the brick states read. Line+line adds the secondary's cross,
    /// bomb+bomb its ring of radius 1, and line with bomb in either order its triple cross. Other
    /// pairs, such as colour bombs, yield only the two swap cells.
    /// </summary>
    public IEnumerable<CellData> GetExplosive()
    {
        if (type != TYPE_COMBO)
            yield break;

        yield return primarySwapCell;
        yield return secondarySwapCell;

        IBrickState firstState = primarySwapCell.fixedBrick.State;
        IBrickState secondState = secondarySwapCell.fixedBrick.State;

        if (firstState is LineBrickState && secondState is LineBrickState)
        {
            foreach (var c in secondarySwapCell.GetCross())
                yield return c;
        }
        else if (firstState is BombBrickState && secondState is BombBrickState)
        {
            foreach (var c in secondarySwapCell.GetAround(1))
                yield return c;
        }
        else if ((firstState is LineBrickState && secondState is BombBrickState) || (secondState is LineBrickState && firstState is BombBrickState))
        {
            foreach (var c in secondarySwapCell.GetTripleCross())
                yield return c;
        }
    }

    /// <summary>
    /// Appends the other move's cells that are neither swap cells of this move nor already listed,
    /// and drops the tag. MatchOrder is cached on first read, so merges belong before it is read.
    /// Example: {A,x,y,B} merged with {A,x,z,B} becomes {A,x,y,B,z}.
    /// </summary>
    public void Merge(MoveData other)
    {
        tag = null;
        foreach (CellData cell in other.cells)
        {
            if (cell == primarySwapCell || cell == secondarySwapCell || cells.Contains(cell))
            {
                continue;
            }

            cells.Add(cell);
        }
    }

    /// <summary>
    /// Scratch 5×5 grid shared by all instances. It is reset at the start of every MatchOrder
    /// computation, so it carries nothing between calls.
    /// </summary>
    private static bool[] _helperFlags = new bool[25];
    public int MatchOrder
    {
        get
        {
            // Computed once and cached; -1 marks it as not yet computed.
            if (_matchOrder == -1)
            {
                for (int i = 0; i < 25; i++)
                {
                    _helperFlags[i] = false;
                }

                foreach (var c in cells)
                {
                    if (c == primarySwapCell || c == secondarySwapCell)
                    {
                        continue;
                    }

                    // Maps a cell onto the 5×5 grid centred on the secondary swap cell (index 12),
                    // using 12 + column offset + 5 × row offset; the mapping is meaningful only
                    // for offsets within ±2. Example: secondary at row 3, col 5 and a cell at row
                    // 3, col 3 give 12 - 2 + 0 = 10, and a cell at row 5, col 5 gives 22.
                    int cellIndex = 12 + (c.col - secondarySwapCell.col) + 5 * (c.row - secondarySwapCell.row);
                    _helperFlags[cellIndex] = true;
                }

                // Go by the indices, not the names. 10 and 11 are two and one columns lower in the
                // same row, and 13 and 14 one and two columns higher. 2 and 7 are two and one rows
                // lower in the same column, and 17 and 22 one and two rows higher.
                bool bottomToTheLeft = _helperFlags[11];
                bool bottomNextToMe = _helperFlags[10];
                bool bottomToTheRight = _helperFlags[13];
                bool bottomNextToBottom = _helperFlags[14];

                bool topToTheLeft = _helperFlags[7];
                bool topNextToMe = _helperFlags[2];
                bool topToTheRight = _helperFlags[17];
                bool topNextToTop = _helperFlags[22];

                // 4 when two cells sit on each side of the secondary along one line, five in a
                // line counting it.
                if ((bottomToTheLeft && bottomNextToMe && bottomToTheRight && bottomNextToBottom) ||
                    (topToTheLeft && topNextToMe && topToTheRight && topNextToTop))
                {
                    _matchOrder = 4;
                }
                else if ((topToTheLeft && topNextToMe && bottomToTheRight && bottomNextToBottom) ||
                         (bottomToTheRight && bottomNextToBottom && topToTheRight && topNextToTop) ||
                         (topToTheRight && topNextToTop && bottomToTheLeft && bottomNextToMe) ||
                         (bottomToTheLeft && bottomNextToMe && topToTheLeft && topNextToMe))
                {
                    // 3 here when two cells run along the column on one side and two along the row
                    // on one side, an L with arms of two.
                    _matchOrder = 3;
                }
                else if ((topToTheLeft && topNextToMe && bottomToTheLeft && bottomToTheRight) ||
                         (topToTheRight && topNextToTop && bottomToTheLeft && bottomToTheRight) ||
                         (bottomToTheLeft && bottomNextToMe && topToTheLeft && topToTheRight) ||
                         (bottomToTheRight && bottomNextToBottom && topToTheLeft && topToTheRight))
                {
                    // Also 3 when two cells run along one axis on one side with one cell on each
                    // side along the other axis, a T shape.
                    _matchOrder = 3;
                }
                else if ((topToTheLeft && topNextToMe && topToTheRight) ||
                         (topToTheRight && topNextToTop && topToTheLeft) ||
                         (bottomToTheLeft && bottomNextToMe && bottomToTheRight) ||
                         (bottomToTheRight && bottomNextToBottom && bottomToTheLeft))
                {
                    // 2 for four in a line: the secondary plus two on one side and one on the
                    // other. Anything else, such as a plain line of three, gives 0.
                    _matchOrder = 2;
                }
                else
                {
                    _matchOrder = 0;
                }
            }

            return _matchOrder;
        }
    }

    /// <summary>
    /// Sort comparison in which matches come before any other type. Among matches, higher
    /// MatchOrder sorts first (a = 4 and b = 2 give -2). Combo and swipe compare equal to each
    /// other and to themselves.
    /// </summary>
    public static int CompareByRank(MoveData a, MoveData b)
    {
        if (a.type == b.type)
        {
            if (a.type == TYPE_MATCH)
            {
                return b.MatchOrder - a.MatchOrder;
            }

            return 0;
        }

        if (a.type == TYPE_MATCH)
        {
            return -1;
        }

        if (b.type == TYPE_MATCH)
        {
            return 1;
        }

        return 0;
    }
}
