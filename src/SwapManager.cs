/*
 * Runs one swap at a time between two orthogonally adjacent cells. TryToSwap validates, StartSwap
 * locks both cells and captures their bricks, and Update, called each tick, slides the bricks over
 * SWAP_TIME time units and then commits them to their new cells. A player swap (mustMatch) that
 * triggers neither a combo nor a match is played back by a second StartSwap with the roles
 * exchanged. Locust moves reuse the same animation without a match test, and an optional
 * allow-list limits which cells may swap.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwapManager
{
    public const int SWAP_TIME = 120;

    public SwapSearchManager swapSearchManager;
    private FieldData _field;

    private bool _isSwapInProgress;

    private bool _isInstant;
    private bool _mustMatch;

    private CellData _primaryCell;
    private CellData _secondaryCell;

    private BrickData _forwardBrick;
    private BrickData _backwardBrick;

    private int _deltaX;
    private int _deltaY;
    private float _totalTime;

    /// <summary>
    /// When non-empty, only the cells listed here, compared by row and column, may swap; empty
    /// means no limit.
    /// </summary>
    private List<Cell> _cellsAllowedForSwap = new List<Cell>();
    /// <summary>
    /// Targets for locust pathfinding; nothing in this class removes entries, Clear included.
    /// </summary>
    private List<CellData> _cellsWithLocustReceiver = new List<CellData>();

    public SwapManager()
    {
    }

    public void Init(FieldData field)
    {
        swapSearchManager = new SwapSearchManager();
        swapSearchManager.Init(field);
        _field = field;
    }

    public void Update(int timePassed)
    {
        if (!_isSwapInProgress)
        {
            return;
        }

        // Time is clamped at SWAP_TIME, and instant swaps jump straight to it; the 0.1 tolerance
        // then marks completion. Example: deltaX = 1 at _totalTime = 60 gives dx = 0.5, so the
        // forward brick sits half a column past the primary and the backward brick half a column
        // short of the secondary.
        _totalTime = (_isInstant ? SWAP_TIME : Mathf.Min(_totalTime + timePassed, SWAP_TIME));
        bool isComplete = (Mathf.Abs(_totalTime - SWAP_TIME) < 0.1f);
        float dx = _deltaX * _totalTime / SWAP_TIME;
        float dy = _deltaY * _totalTime / SWAP_TIME;

        if (_forwardBrick != null)
        {
            UpdateForwardBrick(isComplete, dx, dy);
        }

        if (_backwardBrick != null)
        {
            UpdateBackwardBrick(isComplete, dx, dy);
        }

        if (isComplete)
        {
            // With only one brick moving, the cell it left is emptied here, because the
            // Update*Brick calls only fill the destination.
            if (_forwardBrick == null)
            {
                _secondaryCell.fixedBrick = null;
            }

            if (_backwardBrick == null)
            {
                _primaryCell.fixedBrick = null;
            }

            // Short-circuit order: swaps without mustMatch succeed at once. Otherwise the combo
            // manager is asked first, and the match check runs only if it declines.
            if (!_mustMatch || _field.comboManager.OnSwap(_primaryCell, _secondaryCell) || _field.matchManager.MatchAtSwap(_secondaryCell, _primaryCell))
            {
                if (!_mustMatch)
                {
                    // Runs for every swap started with mustMatch false, which covers both the
                    // return leg of a failed swap and locust moves.
                    _field.effectsManager.ShowFailSwap(_forwardBrick, _backwardBrick, _primaryCell, _secondaryCell);
                }

                _isSwapInProgress = false;
                _backwardBrick = null;
                _forwardBrick = null;

                if (_mustMatch)
                {
                    // Only a successful player swap counts as a turn; the return leg ends without
                    // one.
                    _field.level.endTurnManager.OnUserMadeSwap();    
                }
            }
            else
            {
                // The fields are reassigned, so the next Updates animate the bricks back, and that
                // leg completes through the branch above with mustMatch false.
                StartSwap(_secondaryCell, _primaryCell, false);
            }

            // These run after any return-leg StartSwap has reassigned the fields and added its own
            // locks. They therefore act on the same two cells with the roles exchanged.
            _field.fallManager.RemoveCellFallLock(_primaryCell);
            _field.fallManager.RemoveCellFallLock(_secondaryCell);
        }
    }

    /// <summary>
    /// Moves from the primary toward the secondary. On completion it drops the hit lock taken in
    /// StartSwap and becomes the secondary's fixed brick.
    /// </summary>
    private void UpdateForwardBrick(bool isComplete, float dx, float dy)
    {
        _forwardBrick.floatCol = _primaryCell.col + dx;
        _forwardBrick.floatRow = _primaryCell.row + dy;

        if (_forwardBrick.listener != null)
        {
            _forwardBrick.listener.OnBrickPositionChange(false, false, false);
        }

        if (isComplete)
        {
            _forwardBrick.RemoveHitLock();

            _secondaryCell.fixedBrick = _forwardBrick;
            _forwardBrick.FixToCell(_secondaryCell);

            if (_forwardBrick.State != null)
            {
                _forwardBrick.State.OnCellChanged();
            }
        }
    }

    /// <summary>
    /// Mirror of UpdateForwardBrick: it starts at the secondary, moves by minus dx and dy, and ends
    /// fixed in the primary.
    /// </summary>
    private void UpdateBackwardBrick(bool isComplete, float dx, float dy)
    {
        _backwardBrick.floatCol = _secondaryCell.col - dx;
        _backwardBrick.floatRow = _secondaryCell.row - dy;

        if (_backwardBrick.listener != null)
        {
            _backwardBrick.listener.OnBrickPositionChange(false, false, false);
        }

        if (isComplete)
        {
            _backwardBrick.RemoveHitLock();

            _primaryCell.fixedBrick = _backwardBrick;
            _backwardBrick.FixToCell(_primaryCell);

            if (_backwardBrick.State != null)
            {
                _backwardBrick.State.OnCellChanged();
            }
        }
    }

    /// <summary>
    /// Resets only the flags; cell and brick references stay until the next StartSwap overwrites
    /// them.
    /// </summary>
    public void Clear()
    {
        _isSwapInProgress = false;
        _mustMatch = false;
        _isInstant = false;
    }

    public bool IsStable => !_isSwapInProgress;

    /// <summary>
    /// The allow-list check runs first. After it, the cell must allow swaps and hold either no
    /// brick or one that allows swaps, so empty cells can take part.
    /// </summary>
    public bool IsAllowedToSwap(CellData cell)
    {
        if (_cellsAllowedForSwap.Count > 0 && !IsCellInAllowedList(cell))
        {
            return false;
        }

        return cell.AllowsSwap && (cell.fixedBrick == null || cell.fixedBrick.AllowsSwap);
    }

    public void TryToSwap(CellData fromCell, int toRow, int toCol, bool isInstant)
    {
        if (_isSwapInProgress)
        {
            return;
        }

        // Only orthogonal neighbours at distance 1 pass. From row 2, col 3, a target at row 2, col
        // 5 fails the column test, a diagonal takes the last branch, and the cell itself fails
        // because its row difference is 0.
        if (Mathf.Abs(fromCell.col - toCol) == 0)
        {
            if (Mathf.Abs(fromCell.row - toRow) != 1)
            {
                return;
            }
        }
        else if (Mathf.Abs(fromCell.row - toRow) == 0)
        {
            if (Mathf.Abs(fromCell.col - toCol) != 1)
            {
                return;
            }
        }
        else
        {
            return;
        }

        CellData toCell = _field.GetCell(toRow, toCol);
        if (toCell == null)
        {
            return;
        }

        _isInstant = isInstant;

        if (IsAllowedToSwap(fromCell) && IsAllowedToSwap(toCell))
        {
            // When the combo manager handles the swap before any motion, it counts as a turn and
            // no animation starts.
            if (_field.comboManager.OnPreSwap(fromCell, toCell))
            {
                _field.level.endTurnManager.OnUserMadeSwap();
                return;
            }

            if (fromCell.fixedBrick != null && fromCell.fixedBrick.listener != null)
            {
                fromCell.fixedBrick.listener.OnBrickIsPrimaryInSwap();
            }

            StartSwap(fromCell, toCell, true);
            if (_field.listener != null)
            {
                _field.listener.OnSwap();
            }
        }
    }

    /// <summary>
    /// Either brick may be null. Hit locks and fall locks taken here are released by Update when
    /// this leg completes, and _totalTime restarts at 0 so Update begins a fresh leg.
    /// </summary>
    private void StartSwap(CellData fromCell, CellData toCell, bool mustMatch)
    {
        _mustMatch = mustMatch;
        _primaryCell = fromCell;
        _secondaryCell = toCell;
        _forwardBrick = _primaryCell.fixedBrick;
        _backwardBrick = _secondaryCell.fixedBrick;

        if (_forwardBrick != null)
        {
            _forwardBrick.AddHitLock();
        }

        if (_backwardBrick != null)
        {
            _backwardBrick.AddHitLock();
        }

        _field.fallManager.AddCellFallLock(_primaryCell);
        _field.fallManager.AddCellFallLock(_secondaryCell);

        _deltaX = toCell.col - fromCell.col;
        _deltaY = toCell.row - fromCell.row;
        _isSwapInProgress = true;
        _totalTime = 0;
    }

    /// <summary>
    /// Prefers moving the locust one row up to topCell. If row - 1 is off the board, or the top
    /// cell is missing or not swappable, it falls back to the next step toward a receiver.
    /// </summary>
    public bool LocustSwap(CellData locustCell)
    {
        CellData toCell = locustCell.topCell;
        if (locustCell.row - 1 < 0 || toCell == null || !IsAllowedToSwap(toCell))
        {
            toCell = GetNextLocustPathCell(locustCell);

            // When the path gives no next cell, the locust stays (ProcessSwapLocust refuses null).
            return ProcessSwapLocust(locustCell, toCell);
        }

        // A locust directly above blocks the move, and false reports that no swap started.
        if (toCell.fixedBrick != null && toCell.fixedBrick.State is LocustBrickState)
        {
            return false;
        }

        // The as-cast yields null for other states, so the cell must hold a locust brick. Moving
        // up discards the cached receiver path.
        LocustBrickState locustBrickState = (locustCell.fixedBrick.State as LocustBrickState);
        locustBrickState.pathToReceiver = null;
        return ProcessSwapLocust(locustCell, toCell);
    }

    /// <summary>
    /// The path is computed once and cached on the locust's state. Index 0 is the locust's own
    /// cell, because the pathfinder starts paths with it, so index 1 is the next step and a
    /// one-cell path yields null.
    /// </summary>
    public CellData GetNextLocustPathCell(CellData locustCell)
    {
        LocustBrickState locustBrickState = (locustCell.fixedBrick.State as LocustBrickState);
        CellData nextCell = null;
        if (locustBrickState.pathToReceiver == null)
        {
            locustBrickState.pathToReceiver = GetLocustPathToReceiver(locustCell);
        }

        if (locustBrickState.pathToReceiver != null && locustBrickState.pathToReceiver.Count > 1)
        {
            nextCell = locustBrickState.pathToReceiver[1];
        }

        return nextCell;
    }

    /// <summary>
    /// Picks the shortest path over all registered receivers, keeping the earliest receiver on ties
    /// because of the strict comparison (two 4-cell paths keep the first). Returns null when there
    /// are no receivers or none is reachable.
    /// </summary>
    private List<CellData> GetLocustPathToReceiver(CellData locustCell)
    {
        List<CellData> resPath = null;
        int minLength = int.MaxValue;
        foreach (var receiver in _cellsWithLocustReceiver)
        {
            List<CellData> path = _field.locustManager.Pathfinder.GetPath(locustCell, receiver);
            if (path != null && path.Count < minLength)
            {
                resPath = path;
                minLength = path.Count;
            }
        }

        return resPath;
    }

    private bool ProcessSwapLocust(CellData locustCell, CellData targetCell)
    {
        if (targetCell == null)
        {
            return false;
        }

        if (locustCell.fixedBrick.listener != null)
        {
            locustCell.fixedBrick.listener.OnBrickIsPrimaryInSwap();
        }

        // Both cells get a fall-lock timeout before the swap starts. mustMatch false means the
        // locust move is never matched or reverted.
        _field.fallManager.SetCellLockTimeout(locustCell, 170);
        _field.fallManager.SetCellLockTimeout(targetCell, 170);

        StartSwap(locustCell, targetCell, false);

        return true;
    }

    public void AddLocustReceiverCell(CellData cell)
    {
        _cellsWithLocustReceiver.Add(cell);
    }

    /// <summary>
    /// Entries that repeat a listed row and column are ignored.
    /// </summary>
    public void AddSwapAllowedCell(Cell cell)
    {
        if (IsCellInAllowedList(cell))
        {
            return;
        }
        _cellsAllowedForSwap.Add(cell);
    }

    public void ClearAllowedCellsList()
    {
        _cellsAllowedForSwap.Clear();
    }

    private bool IsCellInAllowedList(CellData cellData)
    {
        // The comparison uses row and column values, so a freshly built Cell matches a listed one.
        Cell cell = new Cell(cellData.row, cellData.col);
        return IsCellInAllowedList(cell);
    }

    private bool IsCellInAllowedList(Cell cell)
    {
        foreach (var c in _cellsAllowedForSwap)
        {
            if (c.row == cell.row && c.col == cell.col)
            {
                return true;
            }
        }

        return false;
    }
}
