/*
 * Carries out the player's boosts on the level's field. Most boosts schedule their field effect
 * and an end-turn notification on the level timeline, and some also lock cells against falling for
 * the same delay. The Can and Try methods decide whether a boost applies to a cell or to the
 * field. Super boosts work in two steps: TryShowCellBuff picks an action from the brick in the
 * cell and shows the buff, ProcessSuperBoost runs that action, and ClearSuperBoost drops it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoostManager
{
    private const int SLINGSHOT_HIT_DELAY = 350;

    private readonly LevelData _level;
    /// <summary>
    /// Set by TryShowCellBuff, invoked by ProcessSuperBoost and reset to null by ClearSuperBoost. A
    /// TryShowCellBuff that returns null leaves the previous action in place.
    /// </summary>
    private System.Action<CellData> _currentBuffAction;

    public BoostManager(LevelData level)
    {
        _level = level;
    }

    public BoostLibItem TryShowCellBuff(CellData cell)
    {
        if (!CanHit(cell))
        {
            return null;
        }

        // Covered cells, empty cells and simple bricks all take the super cell hit. This test runs
        // before the brick-type checks, so a covered line brick gets it too. A brick of any other
        // state type gets no buff, and the method returns null.
        if (cell.fixedBrick == null || cell.fixedBrick.State == null || cell.coversBricks || cell.fixedBrick.State is SimpleBrickState)
        {
            var buff = BoostLibrary.Instance.GetItem(BoostLibrary.ID_SUPER_CELL_HIT);
            if (buff == null)
                return null;

            _currentBuffAction = ProcessSuperCellHit;
            _level.field.effectsManager.listener.OnBuffShow(cell, buff);
            return buff;
        }
        if (cell.fixedBrick.State is LineBrickState)
        {
            var buff = BoostLibrary.Instance.GetItem(BoostLibrary.ID_SUPER_LINE_BRICK_HIT);
            if (buff == null)
                return null;

            _currentBuffAction = ProcessSuperLine;
            _level.field.effectsManager.listener.OnBuffShow(cell, buff);
            return buff;
        }
        if (cell.fixedBrick.State is ColorBombBrickState)
        {
            var buff = BoostLibrary.Instance.GetItem(BoostLibrary.ID_SUPER_COLOR_BOMB_HIT);
            if (buff == null)
                return null;

            _currentBuffAction = ProcessSuperColorBomb;
            _level.field.effectsManager.listener.OnBuffShow(cell, buff);
            return buff;
        }
        if (cell.fixedBrick.State is BombBrickState)
        {
            var buff = BoostLibrary.Instance.GetItem(BoostLibrary.ID_SUPER_BOMB_HIT);
            if (buff == null)
                return null;

            _currentBuffAction = ProcessSuperBomb;
            _level.field.effectsManager.listener.OnBuffShow(cell, buff);
            return buff;
        }
        return null;
    }

    public bool CanHit(CellData cell)
    {
        if (cell.hasFly)
            return false;

        // A cell is a target only if it has a cover, treasure, trash or a brick; a fly on it rules
        // it out first.
        if (!cell.coversBricks && !cell.hasTreasure && !cell.hasTrash && cell.fixedBrick == null)
        {
            return false;
        }

        return true;
    }

    public void ProcessSuperBoost(CellData cell)
    {
        if (_currentBuffAction != null)
            _currentBuffAction(cell);
    }

    public void ProcessSuperBomb(CellData cell)
    {
        ((BombBrickState)cell.fixedBrick.State).blowRadius = 2;
        cell.fixedBrick.State.TakeHit(3, null, null);
    }
    public void ProcessSuperCellHit(CellData cell)
    {
        _level.field.effectsManager.SimpleCrosshit(cell);
    }
    public void ProcessSuperLine(CellData cell)
    {
        // The orientation is read before any hit, while the cell still holds the line brick.
        bool isVertical = (cell.fixedBrick.State as LineBrickState).isVertical;
        CellData refCell = cell;
        _level.field.effectsManager.LargeLineHit(isVertical, cell, new List<CellData>() { cell });

        refCell.TakeHit(3, null, null);
    }

    public void ProcessSuperColorBomb(CellData cell)
    {
        // ClearSuperBoost is passed as the callback, so the action is dropped and the buff end
        // reported when the effect calls back.
        _level.field.effectsManager.SuperColorBomb(cell, ClearSuperBoost);
    }

    public void ClearSuperBoost(object[] objs = null)
    {
        _currentBuffAction = null;
        _level.field.effectsManager.listener.OnBuffEnd();
    }

    public bool TryProcessSlingshot(CellData cell)
    {
        if (cell.hasFly)
            return false;

        if (!cell.hasTrash && cell.fixedBrick == null)
            return false;

        // Refused on a fly, on a cell with neither trash nor a brick, and on an uncovered
        // indestructible brick. A covered indestructible brick is accepted.
        if (!cell.coversBricks && cell.fixedBrick != null && cell.fixedBrick.isIndestructible)
            return false;

        // The cell is locked for the whole delay. The hit, which receives 3 through param[0], and
        // the end-turn notification are both scheduled at that same delay.
        _level.field.fallManager.SetCellLockTimeout(cell, SLINGSHOT_HIT_DELAY);
        _level.timeLineManager.Add(SLINGSHOT_HIT_DELAY, (object[] param) =>
        {
            cell.TakeHit((int)param[0]);
        }, 3, "slingshot boost");
        _level.timeLineManager.Add(SLINGSHOT_HIT_DELAY, (object[] param) =>
        {
            _level.endTurnManager.OnUserUsedBoost();
        }, null, "slingshot boost endturnmanager notification");
        // This entry has an empty body; it only stays on the timeline until SLINGSHOT_HIT_DELAY +
        // 700, that is 1050.
        _level.timeLineManager.Add(SLINGSHOT_HIT_DELAY + 700, (object[] param) =>
        {

        }, null, "slingshot boost wait end for boosts panel");
        if (_level.field.effectsManager.listener != null)
        {
            _level.field.effectsManager.listener.OnSlingShot(cell);
        }

        return true;
    }

    public void ProcessGlove(CellData firstCell, CellData secondCell)
    {
        _level.field.effectsManager.FreeSwap(firstCell, secondCell);
        // Unlike the timed boosts, the glove reports to the end-turn manager at once, right after
        // starting the swap.
        _level.endTurnManager.OnUserUsedBoost();
    }

    public bool TryProcessMachete(CellData cell)
    {
        // Refused on a null cell, a missing or non-transformable brick, and a cell with a fly, web
        // or spider leg.
        if (cell == null || cell.fixedBrick == null || !(cell.fixedBrick.State is ITransformableBrick) || cell.hasFly || cell.hasWeb || cell.hasSpiderLeg)
            return false;

        _level.field.effectsManager.Transform(cell);

        return true;
    }

    public void ProcessShuffle()
    {
        // The effect, its sound and the end-turn notification share the delay of 200, so the turn
        // is reported at the time the shuffle starts.
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.field.effectsManager.Shuffle();
        }, null, "shuffle boost");
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.field.effectsManager.BoostShuffle();
        }, null, "sound shuffle boost");
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.endTurnManager.OnUserUsedBoost();
        }, null, "shuffle boost endturnmanager notification");
    }

    public void ProcessShovel()
    {
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.field.effectsManager.Shovel();
        }, null, "shovel boost");
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.endTurnManager.OnUserUsedBoost();
        }, null, "shovel boost endturnmanager notification");
    }

    public bool CanUseShovel()
    {
        for (var i = 0; i < _level.field.cells.Length; i++)
        {
            if (_level.field.cells[i].hasTrash)
                return true;
        }
        return false;
    }

    public void ProcessCutChains()
    {
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.field.effectsManager.CutChains();
        }, null, "pincers boost");
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.endTurnManager.OnUserUsedBoost();
        }, null, "pincers boost endturnmanager notification");
    }

    public bool CanUseCutChains()
    {
        for (var i = 0; i < _level.field.cells.Length; i++)
        {
            if (_level.field.cells[i].hasWeb)
                return true;
        }
        return false;
    }

    public bool TryProcessRocket(Vector2 currentDirection, CellData cell)
    {
        // The end-turn manager is notified only when the rocket effect reports success;
        // ProcessSprawlLine follows the same rule.
        bool result = _level.field.effectsManager.Rocket(currentDirection, cell);
        if (result)
            _level.endTurnManager.OnUserUsedBoost();
        return result;
    }

    public bool ProcessFreezeTime()
    {
        // The first property of the freeze-time boost is multiplied by 1000, so it counts seconds and
        // frozenTimeLeft holds milliseconds.
        _level.frozenTimeLeft = BoostLibrary.Instance.GetItem(BoostLibrary.ID_FREEZE_TIME).properties[0].value * 1000;
        if (_level.boostListener != null)
            _level.boostListener.OnFrozenStatusChanged();

        // Always succeeds; CanFreezeTime limits this boost to time-restricted levels.
        return true;
    }

    public bool CanFreezeTime()
    {
        return _level.isTimeRestricted;
    }

    public void ProcessSwatter()
    {
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.field.effectsManager.Swatter();
        }, null, "swatter boost");
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.endTurnManager.OnUserUsedBoost();
        }, null, "swatter boost endturnmanager notification");
    }

    public bool CanUseSwatter()
    {
        for (var i = 0; i < _level.field.cells.Length; i++)
        {
            if (_level.field.cells[i].hasFly)
                return true;

            if (_level.field.cells[i].hasTrash)
            {
                TrashCED trashCED = (TrashCED)_level.field.cells[i].GetElementData(typeof(TrashCED));
                if (trashCED.HasDrop(6))
                    return true;
            }

            // This check sits inside the loop, so it is reached on the first cell unless that cell
            // already has a fly or matching trash. With an empty cell array the method returns
            // false.
            if (_level.field.flyManager.CanPossiblyGenerate())
                return true;
        }
        return false;
    }

    public void ProcessFan()
    {
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.field.effectsManager.Fan();
        }, null, "fan boost");
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.endTurnManager.OnUserUsedBoost();
        }, null, "fan boost endturnmanager notification");
    }

    public bool CanUseFan()
    {
        for (var i = 0; i < _level.field.cells.Length; i++)
        {
            if (_level.field.cells[i].hasFog)
                return true;

            if (_level.field.cells[i].hasTrash)
            {
                TrashCED trashCED = (TrashCED)_level.field.cells[i].GetElementData(typeof(TrashCED));
                // Trash counts here only when its HasDrop check with 10 passes, where the swatter
                // uses 6.
                if (trashCED.HasDrop(10))
                    return true;
            }
        }
        return false;
    }

    public bool ProcessSprawlLine(Vector2 currentDirection, CellData cell)
    {
        bool result = _level.field.effectsManager.SprawlLine(currentDirection, cell);
        if (result)
            _level.endTurnManager.OnUserUsedBoost();

        return result;
    }

    public bool ProcessDistillation(CellData cell)
    {
        if (!CanUseDistillation(cell))
            return false;

        // The square has the given cell at its top-left. All four cells are locked for 2100 and
        // the notification fires after the same 2100, while the effect starts immediately.
        List<CellData> squareCells = new List<CellData>() { cell, cell.rightCell, cell.bottomCell, cell.bottomRightCell };
        CellData currentCell;
        for (var i = 0; i < squareCells.Count; i++)
        {
            currentCell = squareCells[i];
            _level.field.fallManager.SetCellLockTimeout(currentCell, 2100);
        }
        _level.timeLineManager.Add(2100, (object[] param) =>
        {
            _level.endTurnManager.OnUserUsedBoost();
        }, null, "discillation boost endturnmanager notification");
        _level.field.effectsManager.Distillation(cell);
        return true;
    }

    public bool CanUseDistillation(CellData cell)
    {
        if (cell == null)
        {
            return false;
        }

        List<CellData> squareCells = new List<CellData>() { cell, cell.rightCell, cell.bottomCell, cell.bottomRightCell };
        CellData currentCell;
        for (var i = 0; i < squareCells.Count; i++)
        {
            currentCell = squareCells[i];
            // Each of the four must exist and hold an uncovered, colored brick. A cell whose
            // rightCell is null therefore fails.
            if (currentCell == null || currentCell.fixedBrick == null || currentCell.coversBricks || !currentCell.fixedBrick.isColored)
            {
                return false;
            }
        }
        return true;
    }

    public void ProcessRewind()
    {
        // Rewind uses a shorter delay of 50 for both its effect and its notification.
        _level.timeLineManager.Add(50, (object[] param) =>
        {
            _level.field.effectsManager.RewindBoostEffect();
        }, null, "rewind boost");
        _level.timeLineManager.Add(50, (object[] param) =>
        {
            _level.endTurnManager.OnUserUsedBoost();
        }, null, "rewind endturnmanager notification");
    }

    public void ProcessDarts()
    {
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.field.effectsManager.Darts();
        }, null, "darts boost");
        _level.timeLineManager.Add(200, (object[] param) =>
        {
            _level.endTurnManager.OnUserUsedBoost();
        }, null, "darts boost endturnmanager notification");
    }

    public bool TryProcessLantern(CellData cell)
    {
        if (CanUseLantern(cell))
        {
            _level.field.effectsManager.LanternCrosshit(cell);
            _level.endTurnManager.OnUserUsedBoost();
            return true;
        }
        return false;
    }

    public bool CanUseLantern(CellData cell)
    {
        System.Func<CellData, bool> checkCell = (CellData targetCell) =>
        {
            // By operator precedence this reads (enabled and covered) or has trash or has a
            // destructible brick, so isEnabled only matters for the cover test.
            if (targetCell.isEnabled && targetCell.coversBricks || ((targetCell.hasTrash || (targetCell.fixedBrick != null && !targetCell.fixedBrick.isIndestructible))))
            {
                return true;
            }
            return false;
        };

        if (cell == null || cell.hasTransparentBody || !cell.isEnabled)
        {
            return false;
        }

        if (cell.fixedBrick != null && cell.fixedBrick.State is AntilineBrickState)
        {
            return false;
        }

        // The column and then the row through the cell are scanned, including the cell itself; one
        // hittable cell in either is enough.
        foreach (CellData currentCell in cell.field.cellCols[cell.col])
        {
            if (checkCell(currentCell))
            {
                return true;
            }
        }
        foreach (CellData currentCell in cell.field.cellRows[cell.row])
        {
            if (checkCell(currentCell))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsValidGloveTarget(CellData cell)
    {
        // Both the cell and its brick must allow swapping, and caterpillar, rune and locust bricks
        // are excluded regardless.
        return cell != null && cell.fixedBrick != null && cell.AllowsSwap && cell.fixedBrick.AllowsSwap
            && !(cell.fixedBrick.State is CaterpillarBrickState || cell.fixedBrick.State is RuneBrickState || cell.fixedBrick.State is LocustBrickState);
    }
}
