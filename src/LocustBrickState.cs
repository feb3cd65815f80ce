using System.Collections.Generic;

/// <summary>
/// Locust (2): a coloured brick that climbs one cell each turn, straight up when it can, else
/// along the shortest path to a locust receiver (SwapManager.LocustSwap). A locust that reaches a
/// receiver wins, and the level fails on the LOCUST restriction. Blowing locusts counts for the
/// crawling-up goal.
/// </summary>
public class LocustBrickState : BaseBrickState, IActor
{
    public BrickData brick;
    public List<CellData> pathToReceiver;
    public ILocustListener locustListener;

    private bool _skipTurn;

    public ActorManager Manager { get; set; }

    public override void Load(BrickData brickData, BrickParams param)
    {
        base.Load(brickData, param);
        brick = brickData;
        _skipTurn = param != null && param.skipTurn;
        brickData.field.actorManager.Add(this);
    }

    /// <summary>
    /// One climb per turn; a locust that has just spawned sits its first turn out.
    /// </summary>
    public void Play()
    {
        if (_skipTurn)
        {
            _skipTurn = false;
            return;
        }

        CellData cell = brick.FixedCell;
        if (cell == null || cell.hasLocustReceiver)
        {
            return;
        }

        brick.field.swapManager.LocustSwap(cell);
    }

    public override void OnCellChanged()
    {
        CellData cell = brick.FixedCell;
        if (cell == null)
        {
            return;
        }

        if (cell.hasLocustReceiver)
        {
            if (locustListener != null)
            {
                locustListener.OnWin();
            }
            brick.field.level.SetFailedRestrictionType(RestrictionType.LOCUST);
            return;
        }

        if (locustListener != null)
        {
            locustListener.ToggleAlmostWin(IsNextToReceiver(cell));
        }
    }

    private static bool IsNextToReceiver(CellData cell)
    {
        foreach (CellData neighbour in cell.GetCrossNeighbor())
        {
            if (neighbour.hasLocustReceiver)
            {
                return true;
            }
        }
        return false;
    }

    public override void Clear()
    {
        if (Manager != null)
        {
            Manager.Remove(this);
            Manager = null;
        }
    }
}
