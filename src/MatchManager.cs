using System.Collections.Generic;

/// <summary>
/// Finds and resolves matches: three or more bricks of one colour in a row or column, lines that
/// cross merged into one L/T match, and 2x2 squares where the rules allow them (whale levels).
/// A swap and a half swap are matched at once; landed, moved and triggered bricks are queued and
/// matched together in Update, which the field runs once the falls have settled.
/// </summary>
public class MatchManager
{
    /// <summary>
    /// How long a square match takes to reach the whale it feeds, in ms.
    /// </summary>
    private const int WHALE_FEED_DELAY = 600;

    private FieldData _field;
    private readonly List<CellData> _cellsToCheck = new List<CellData>();
    private readonly List<BrickData> _bricksToCheck = new List<BrickData>();
    private bool _checkEverything;

    public void Init(FieldData field)
    {
        _field = field;
    }

    public bool IsStable
    {
        get { return !_checkEverything && _cellsToCheck.Count == 0 && _bricksToCheck.Count == 0; }
    }

    public void Clear()
    {
        _cellsToCheck.Clear();
        _bricksToCheck.Clear();
        _checkEverything = false;
    }

    /// <summary>
    /// The brick has moved or left the board; where it ends up is checked for a match.
    /// </summary>
    public void Trigger(BrickData brick)
    {
        if (!_bricksToCheck.Contains(brick))
        {
            _bricksToCheck.Add(brick);
        }
    }

    public void MatchAtLanding(CellData cell)
    {
        if (cell != null && !_cellsToCheck.Contains(cell))
        {
            _cellsToCheck.Add(cell);
        }
    }

    public void MatchEverything()
    {
        _checkEverything = true;
    }

    /// <summary>
    /// Resolves the matches through the queued cells and bricks.
    /// </summary>
    public void Update(int timePassed)
    {
        List<CellData> candidates = new List<CellData>();
        if (_checkEverything)
        {
            candidates.AddRange(_field.cells);
        }
        candidates.AddRange(_cellsToCheck);
        foreach (BrickData brick in _bricksToCheck)
        {
            // Bricks still falling are queued again when they land; blown ones are gone.
            if (brick.FixedCell != null && brick.FixedCell.fixedBrick == brick && !candidates.Contains(brick.FixedCell))
            {
                candidates.Add(brick.FixedCell);
            }
        }
        Clear();

        ResolveMatches(FindMatches(candidates), candidates);
    }

    /// <summary>
    /// The swap has moved the brick of primary into secondary and the other way round; the moved
    /// bricks make their special bricks where they now are.
    /// </summary>
    public bool MatchAtSwap(CellData secondary, CellData primary)
    {
        List<CellData> cells = new List<CellData> { secondary, primary };
        List<BaseMatchData> matches = FindMatches(cells);
        ResolveMatches(matches, cells);
        return matches.Count > 0;
    }

    public void MatchSimple(CellData cell)
    {
        List<CellData> cells = new List<CellData> { cell };
        ResolveMatches(FindMatches(cells), cells);
    }

    /// <summary>
    /// Every match on the board, without touching it (used while the board is built).
    /// </summary>
    public List<BaseMatchData> GetMatchList()
    {
        return FindMatches(null);
    }

    private void ResolveMatches(List<BaseMatchData> matches, List<CellData> preferredCells)
    {
        foreach (BaseMatchData match in matches)
        {
            // An earlier match of the same pass (a special brick it hit) may have changed the
            // bricks; such cells are looked at again on the next pass.
            if (!IsStillValid(match))
            {
                foreach (CellData cell in match.cells)
                {
                    MatchAtLanding(cell);
                }
                continue;
            }
            Resolve(match, preferredCells);
        }
    }

    private bool IsStillValid(BaseMatchData match)
    {
        foreach (CellData cell in match.cells)
        {
            if (!IsMatchable(cell) || cell.fixedBrick.color != match.color)
            {
                return false;
            }
        }
        return true;
    }

    private void Resolve(BaseMatchData match, List<CellData> preferredCells)
    {
        _field.level.matchesDoneOnTurn++;
        CellData target = match.SpecialBrickId != 0 ? ChooseSpecialCell(match, preferredCells) : null;

        if (_field.listener != null)
        {
            _field.listener.OnMatchBlow(match);
        }
        _field.level.conditionManager.CountByMatchBlow(match);
        _field.level.ChangeScore(GetMatchScore(match));
        if (match.IsSquare)
        {
            FeedWhale(match);
        }

        // The brick that becomes the special brick is kept out of the hits of this match.
        BrickData special = target != null ? target.fixedBrick : null;
        if (special != null)
        {
            special.AddHitLock();
        }

        foreach (CellData cell in match.cells)
        {
            if (cell == target)
            {
                continue;
            }
            // A special brick hit earlier in the match may already have taken this brick.
            if (special != null && cell.fixedBrick != null)
            {
                SimpleBrickState consumed = cell.fixedBrick.State as SimpleBrickState;
                if (consumed != null)
                {
                    consumed.OnConsumedBySpecial(target);
                }
            }
            cell.TakeHit(HitType.MATCH, match.color, match);
        }

        foreach (CellData neighbour in GetNeighbours(match))
        {
            neighbour.TakeHit(HitType.MOVE, match.color, match);
        }

        if (special != null)
        {
            // The cell of the new special brick is hit too (its elements), but not its brick.
            target.TakeHit(HitType.MATCH, match.color, match);
            special.RemoveHitLock();
            if (target.fixedBrick == special)
            {
                MakeSpecialBrick(special, match);
                if (_field.effectsManager.listener != null)
                {
                    _field.effectsManager.listener.OnSpecialBrickCreate(target, target);
                }
            }
        }
    }

    /// <summary>
    /// Bonus of the match shape from the client settings, on top of the points of its bricks.
    /// </summary>
    private static int GetMatchScore(BaseMatchData match)
    {
        ControlLibrary.ControlClient client = SettingsLibrary.Instance.client;
        if (client == null)
        {
            return 0;
        }
        if (match is FiveMatchData)
        {
            return client.fiveMatchScore;
        }
        if (match is FourMatchData)
        {
            return client.fourMatchScore;
        }
        if (match.IsSquare)
        {
            return client.squareMatchScore;
        }
        return match.SpecialBrickId == BrickLibrary.ID_BOMB ? client.typeTLMatchScore : 0;
    }

    /// <summary>
    /// A cell the match was made through (the swapped or landed one) if it holds a plain
    /// uncovered brick, otherwise any such cell of the match; null if there is none.
    /// </summary>
    private static CellData ChooseSpecialCell(BaseMatchData match, List<CellData> preferredCells)
    {
        if (preferredCells != null)
        {
            foreach (CellData cell in preferredCells)
            {
                if (match.cells.Contains(cell) && CanHoldSpecial(cell))
                {
                    return cell;
                }
            }
        }
        foreach (CellData cell in match.cells)
        {
            if (CanHoldSpecial(cell))
            {
                return cell;
            }
        }
        return null;
    }

    private static bool CanHoldSpecial(CellData cell)
    {
        return !cell.coversBricks && cell.fixedBrick.State is SimpleBrickState && !cell.fixedBrick.isBailer;
    }

    private static void MakeSpecialBrick(BrickData brick, BaseMatchData match)
    {
        SimpleBrickState state = brick.State as SimpleBrickState;
        switch (match.SpecialBrickId)
        {
            case BrickLibrary.ID_COLOR_BOMB:
                state.TransformToColorBomb();
                break;
            case BrickLibrary.ID_BOMB:
                state.TransformToBomb();
                break;
            case BrickLibrary.ID_LINE:
                if (((FourMatchData)match).isHorizontal)
                {
                    state.TransformToVerLine();
                }
                else
                {
                    state.TransformToHorLine();
                }
                break;
        }
    }

    /// <summary>
    /// A square match feeds the first whale that still wants food; the whale's goal counts when it
    /// is full.
    /// </summary>
    private void FeedWhale(BaseMatchData match)
    {
        WhaleCED whale = _field.whaleManager.PromiseFeed();
        if (whale == null)
        {
            return;
        }

        if (_field.effectsManager.listener != null)
        {
            _field.effectsManager.listener.OnFeedWhale(whale, match.cells, WHALE_FEED_DELAY);
        }
        LevelData level = _field.level;
        level.timeLineManager.Add(WHALE_FEED_DELAY, param =>
        {
            whale.Feed();
            if (whale.IsFull)
            {
                level.conditionManager.CountByType(ConditionDataType.WHALE);
            }
        });
    }

    private static List<CellData> GetNeighbours(BaseMatchData match)
    {
        List<CellData> neighbours = new List<CellData>();
        foreach (CellData cell in match.cells)
        {
            foreach (CellData neighbour in cell.GetCrossNeighbor())
            {
                if (neighbour.isEnabled && !match.cells.Contains(neighbour) && !neighbours.Contains(neighbour))
                {
                    neighbours.Add(neighbour);
                }
            }
        }
        return neighbours;
    }

    /// <summary>
    /// A cell takes part in matches when it holds a coloured brick that is at rest; a fly on it
    /// keeps it out.
    /// </summary>
    private static bool IsMatchable(CellData cell)
    {
        return cell.isEnabled && !cell.hasFly && cell.fixedBrick != null && cell.fixedBrick.isColored
            && cell.fixedBrick.FixedCell == cell;
    }

    private static bool SameColor(CellData a, CellData b)
    {
        return IsMatchable(b) && b.fixedBrick.color == a.fixedBrick.color;
    }

    /// <summary>
    /// Matches through at least one of the candidate cells, or all of them when candidates is
    /// null. Lines of three or more that share a cell are merged.
    /// </summary>
    private List<BaseMatchData> FindMatches(List<CellData> candidates)
    {
        List<List<CellData>> lines = new List<List<CellData>>();
        CollectLines(_field.cellRows, lines);
        CollectLines(_field.cellCols, lines);
        List<List<CellData>> squares = _field.level.rulesManager.AllowSquareMatches ? CollectSquares(lines) : new List<List<CellData>>();

        List<BaseMatchData> matches = new List<BaseMatchData>();
        bool[] used = new bool[lines.Count];
        for (int i = 0; i < lines.Count; i++)
        {
            if (used[i])
            {
                continue;
            }
            used[i] = true;
            List<List<CellData>> group = new List<List<CellData>> { lines[i] };
            // Lines crossing any line of the group join it (L, T and + shapes).
            for (int g = 0; g < group.Count; g++)
            {
                for (int j = 0; j < lines.Count; j++)
                {
                    if (!used[j] && Crosses(group[g], lines[j]))
                    {
                        used[j] = true;
                        group.Add(lines[j]);
                    }
                }
            }
            AddIfCandidate(matches, CreateMatch(group), candidates);
        }
        foreach (List<CellData> square in squares)
        {
            AddIfCandidate(matches, new BaseMatchData(square, square[0].fixedBrick.color), candidates);
        }
        return matches;
    }

    private static void AddIfCandidate(List<BaseMatchData> matches, BaseMatchData match, List<CellData> candidates)
    {
        if (candidates == null)
        {
            matches.Add(match);
            return;
        }
        foreach (CellData cell in match.cells)
        {
            if (candidates.Contains(cell))
            {
                matches.Add(match);
                return;
            }
        }
    }

    private static bool Crosses(List<CellData> a, List<CellData> b)
    {
        foreach (CellData cell in a)
        {
            if (b.Contains(cell))
            {
                return true;
            }
        }
        return false;
    }

    private static BaseMatchData CreateMatch(List<List<CellData>> group)
    {
        List<CellData> cells = new List<CellData>();
        int longest = 0;
        foreach (List<CellData> line in group)
        {
            longest = System.Math.Max(longest, line.Count);
            foreach (CellData cell in line)
            {
                if (!cells.Contains(cell))
                {
                    cells.Add(cell);
                }
            }
        }

        ColorLibItem color = cells[0].fixedBrick.color;
        if (longest >= 5)
        {
            return new FiveMatchData(cells, color);
        }
        if (group.Count == 1 && longest == 4)
        {
            return new FourMatchData(cells, color, cells[0].row == cells[1].row);
        }
        return new BaseMatchData(cells, color);
    }

    /// <summary>
    /// Runs of three or more of one colour along each row (or column) of the grid.
    /// </summary>
    private static void CollectLines(CellData[][] grid, List<List<CellData>> lines)
    {
        foreach (CellData[] gridLine in grid)
        {
            List<CellData> run = new List<CellData>();
            foreach (CellData cell in gridLine)
            {
                if (cell == null)
                {
                    continue;
                }
                if (run.Count > 0 && !SameColor(run[0], cell))
                {
                    if (run.Count >= 3)
                    {
                        lines.Add(run);
                    }
                    run = new List<CellData>();
                }
                if (IsMatchable(cell))
                {
                    run.Add(cell);
                }
            }
            if (run.Count >= 3)
            {
                lines.Add(run);
            }
        }
    }

    /// <summary>
    /// 2x2 blocks of one colour none of whose cells is already in a line match.
    /// </summary>
    private List<List<CellData>> CollectSquares(List<List<CellData>> lines)
    {
        List<List<CellData>> squares = new List<List<CellData>>();
        List<CellData> taken = new List<CellData>();
        foreach (List<CellData> line in lines)
        {
            taken.AddRange(line);
        }

        foreach (CellData cell in _field.cells)
        {
            if (!IsMatchable(cell) || cell.rightCell == null || cell.bottomCell == null || cell.bottomRightCell == null)
            {
                continue;
            }
            List<CellData> square = new List<CellData> { cell, cell.rightCell, cell.bottomCell, cell.bottomRightCell };
            if (!SameColor(cell, cell.rightCell) || !SameColor(cell, cell.bottomCell) || !SameColor(cell, cell.bottomRightCell))
            {
                continue;
            }
            if (square.Exists(c => taken.Contains(c)))
            {
                continue;
            }
            squares.Add(square);
            taken.AddRange(square);
        }
        return squares;
    }
}
