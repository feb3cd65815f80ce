/// <summary>
/// Caterpillar (6): it cannot be destroyed and does not fall. It walks its road one cell at a
/// time, into the next road cell once that cell is empty (the cell is reserved for it so no
/// brick falls in), and leaves the board at the end of the road, where it counts for the
/// caterpillar goal.
/// </summary>
public class CaterpillarBrickState : BaseBrickState
{
    /// <summary>
    /// One step along the road, in ms (the view's move takes 0.49 s).
    /// </summary>
    private const int MOVE_DURATION = 500;

    public BrickData brick;
    public ICaterpillarListener caterpillarListener;

    private bool _isMoving;
    private bool _isOnBoard;

    public override void Load(BrickData brickData, BrickParams param)
    {
        base.Load(brickData, param);
        brick = brickData;
    }

    /// <summary>
    /// Counts the road cells still ahead of every caterpillar when one comes onto the board,
    /// so the goal can show partial progress (a rewind then brings the saved total back).
    /// </summary>
    private void UpdateGoalTotal()
    {
        GuideHorizontalConditionData goal = brick.field.level.conditionManager.GuidableHorizontal;
        if (goal == null)
        {
            return;
        }

        int total = 0;
        for (var node = brick.field.brickList.First; node != null; node = node.Next)
        {
            CaterpillarBrickState caterpillar = node.Value.State as CaterpillarBrickState;
            if (caterpillar != null)
            {
                total += caterpillar.StepsLeft();
            }
        }
        goal.SetTotalPartialCount(System.Math.Max(1, total));
    }

    private int StepsLeft()
    {
        int steps = 0;
        for (CellData cell = brick.FixedCell; cell != null && cell.NextCaterpillarCell != null; cell = cell.NextCaterpillarCell)
        {
            steps++;
        }
        return steps;
    }

    /// <summary>
    /// On its (new) cell the caterpillar takes an interest in the next road cell, which is
    /// reserved for it if it is free already.
    /// </summary>
    public override void OnCellChanged()
    {
        CellData cell = brick.FixedCell;
        if (cell == null)
        {
            return;
        }

        if (!_isOnBoard)
        {
            _isOnBoard = true;
            UpdateGoalTotal();
        }

        CellData next = cell.NextCaterpillarCell;
        if (next == null)
        {
            return;
        }
        next.interestedCaterpillar = this;
        next.CheckCaterpillarReservation();
    }

    /// <summary>
    /// Whether the caterpillar can walk into the cell: it lies ahead on its road and holds no
    /// brick and nothing that blocks bricks. Without checkOnly the cell must also be settled
    /// (no fall lock) and the caterpillar standing still.
    /// </summary>
    public bool TestIsValidForMovement(CellData cell, bool checkOnly = false)
    {
        if (cell == null || brick.FixedCell == null || cell.fixedBrick != null || cell.incomingBrick != null || cell.blocksBricks)
        {
            return false;
        }

        if (!checkOnly && (cell.fallLockCount > 0 || _isMoving))
        {
            return false;
        }

        for (CellData ahead = brick.FixedCell.NextCaterpillarCell; ahead != null; ahead = ahead.NextCaterpillarCell)
        {
            if (ahead == cell)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Starts the step into the next road cell when that cell is reserved and free.
    /// </summary>
    public void TriggerMovements()
    {
        CellData from = brick.FixedCell;
        if (_isMoving || from == null)
        {
            return;
        }

        CellData next = from.NextCaterpillarCell;
        if (next == null || !next.isReservedForCaterpillar || next.interestedCaterpillar != this || !TestIsValidForMovement(next))
        {
            return;
        }

        _isMoving = true;
        if (caterpillarListener != null)
        {
            caterpillarListener.OnMoveStart(next);
        }
        brick.field.level.timeLineManager.Add(MOVE_DURATION, FinishMove, from, next);
    }

    private void FinishMove(object[] param)
    {
        CellData from = (CellData)param[0];
        CellData to = (CellData)param[1];
        _isMoving = false;
        // The caterpillar may have been taken off the board meanwhile (rewind, level end), or a
        // brick put into the cell.
        if (brick.FixedCell != from || from.fixedBrick != brick || to.fixedBrick != null)
        {
            return;
        }

        FieldData field = brick.field;
        from.LoseBrick();
        to.isReservedForCaterpillar = false;
        to.interestedCaterpillar = null;
        to.fixedBrick = brick;
        brick.FixToCell(to);
        if (caterpillarListener != null)
        {
            caterpillarListener.OnMoveEnd();
        }
        field.level.conditionManager.CountByType(ConditionDataType.CATERPILLAR_PARTIAL);

        // The left cell is refilled from above; the new one no longer passes bricks through.
        field.fallManager.OnCellFallModifierChanged(from);
        field.fallManager.OnCellFallModifierChanged(to);

        if (to.hasCaterpillarReceiver || to.NextCaterpillarCell == null)
        {
            if (caterpillarListener != null)
            {
                caterpillarListener.OnWin();
            }
            field.SimpleBlowBrick(brick);
            return;
        }

        OnCellChanged();
        TriggerMovements();
    }

    /// <summary>
    /// Hits never destroy a caterpillar.
    /// </summary>
    public override void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (brick.listener != null && IsDestroyingHit(hitType))
        {
            brick.listener.OnBrickHit();
        }
    }

    /// <summary>
    /// The caterpillar leaves the board: the road cells ahead stop waiting for it.
    /// </summary>
    public override void Clear()
    {
        CellData cell = brick.FixedCell;
        for (CellData ahead = cell != null ? cell.NextCaterpillarCell : null; ahead != null && ahead.interestedCaterpillar == this; ahead = ahead.NextCaterpillarCell)
        {
            ahead.interestedCaterpillar = null;
            ahead.isReservedForCaterpillar = false;
        }
    }
}
