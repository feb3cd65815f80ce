using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every effect that changes the board besides matches and falls: the special bricks and their
/// combos, the level boosts and super buffs, rotations and the shuffle. The model does the hits,
/// transformations and moves itself; the listener (the field view, may be null) is told so it can
/// animate them. Hits that the view shows travelling are made on the level timeline after their
/// delays, and their cells stay fall-locked until then, so the board is not stable before the
/// effect is over.
/// </summary>
public class EffectsManager
{
    /// <summary>
    /// Time for a hit to travel one cell along a line, a blast or a rocket.
    /// </summary>
    private const int CELL_STEP_TIME = 40;
    /// <summary>
    /// Time between the targets of a colour bomb, a swiss knife or darts.
    /// </summary>
    private const int TARGET_STEP_TIME = 30;
    private const int LINE_HIT_DURATION = 400;
    private const int BOOMERANG_BOUNCES = 3;
    private const int BOOMERANG_FLIGHT_TIME = 150;
    private const int ROTATION_DURATION = 600;
    private const int DISTILLATION_DURATION = 2100;

    public IEffectsListener listener;

    private FieldData _field;
    /// <summary>
    /// Ids that pair the start and end notices of rotations and distillations.
    /// </summary>
    private int _lastEffectId;

    public void Init(FieldData field)
    {
        _field = field;
    }

    #region Swaps

    /// <summary>
    /// After a swap played back: each brick shakes towards the cell it could not stay in.
    /// </summary>
    public void ShowFailSwap(BrickData forwardBrick, BrickData backwardBrick, CellData primaryCell, CellData secondaryCell)
    {
        if (forwardBrick != null && forwardBrick.listener != null)
        {
            forwardBrick.listener.ShowFailSwap(primaryCell);
        }
        if (backwardBrick != null && backwardBrick.listener != null)
        {
            backwardBrick.listener.ShowFailSwap(secondaryCell);
        }
    }

    /// <summary>
    /// Glove boost: the two bricks change places without needing a match, then combo or match as a
    /// swap would.
    /// </summary>
    public void FreeSwap(CellData fromCell, CellData toCell)
    {
        if (listener != null)
        {
            listener.OnFreeSwap(fromCell, toCell);
        }

        BrickData fromBrick = fromCell.fixedBrick;
        BrickData toBrick = toCell.fixedBrick;
        fromCell.fixedBrick = toBrick;
        toCell.fixedBrick = fromBrick;
        if (fromBrick != null)
        {
            fromBrick.FixToCell(toCell);
            fromBrick.State.OnCellChanged();
        }
        if (toBrick != null)
        {
            toBrick.FixToCell(fromCell);
            toBrick.State.OnCellChanged();
        }

        if (!_field.comboManager.OnSwap(fromCell, toCell))
        {
            _field.matchManager.MatchAtSwap(toCell, fromCell);
        }
    }

    #endregion

    #region Special bricks

    /// <summary>
    /// A line brick fires along its row or column; the line brick itself is left to its state.
    /// </summary>
    public void LineHit(bool isVertical, CellData epicenter)
    {
        if (listener != null)
        {
            listener.OnLineHit(isVertical, epicenter, LINE_HIT_DURATION, 0);
        }
        HitLine(epicenter, isVertical, true);
    }

    /// <summary>
    /// A bomb blasts the square of cells within radius of it (3x3 for radius 1); the bomb itself is
    /// left to its state. A super bomb (the super buff, radius 2) shows its own blast.
    /// </summary>
    public void BombHit(CellData epicenter, int radius)
    {
        if (listener != null)
        {
            listener.OnCircleBoom(epicenter, radius);
            // Only the super buff widens a bomb's blast.
            if (radius > 1)
            {
                listener.onSuperBombHit(epicenter);
            }
        }
        HitSquare(epicenter, radius);
    }

    /// <summary>
    /// Every brick of the colour is hit, one after another from the nearest. The colour bomb in
    /// bombCell holds a hit lock from the caller while it works; at the end the lock is taken off
    /// and the bomb is blown.
    /// </summary>
    public void ColorBomb(ColorLibItem color, CellData bombCell)
    {
        BrickData bomb = bombCell.fixedBrick;
        List<CellData> targets = GetCellsOfColors(bombCell, new List<ColorLibItem> { color });
        List<int> delays = GetTargetDelays(targets.Count);
        if (listener != null)
        {
            listener.OnColorBombHit(targets, delays, bombCell, color);
        }
        HitCells(targets, delays, color);
        BlowLockedBombAfter(bombCell, bomb, LastDelay(delays) + TARGET_STEP_TIME);
    }

    /// <summary>
    /// Swiss knife with a plain brick: the knife cuts through every brick of that colour in its
    /// row and column, and through the extra cells if given. The knife itself is left to the
    /// caller.
    /// </summary>
    public void Swissknife(ColorLibItem color, CellData knifeCell, List<CellData> extraCells = null)
    {
        List<CellData> targets = new List<CellData>();
        foreach (CellData cell in knifeCell.GetCross())
        {
            if (cell.isEnabled && HasBrickOfColor(cell, color))
            {
                targets.Add(cell);
            }
        }
        if (extraCells != null)
        {
            foreach (CellData cell in extraCells)
            {
                if (!targets.Contains(cell))
                {
                    targets.Add(cell);
                }
            }
        }
        SortByDistance(targets, knifeCell);

        List<int> delays = GetTargetDelays(targets.Count);
        if (listener != null)
        {
            listener.OnSwissknifeHit(targets, delays, knifeCell, color);
        }
        HitCells(targets, delays, color);
    }

    /// <summary>
    /// A pie moved towards a neighbour throws itself that way: it is used up and hits every cell
    /// from the neighbour to the edge of the board.
    /// </summary>
    public void Pie(CellData pieCell, int horDirection, int verDirection)
    {
        List<CellData> path = new List<CellData>();
        CellData cell = _field.GetCell(pieCell.row + verDirection, pieCell.col + horDirection, true);
        while (cell != null)
        {
            path.Add(cell);
            cell = _field.GetCell(cell.row + verDirection, cell.col + horDirection, true);
        }

        if (listener != null)
        {
            listener.OnPie(pieCell, horDirection, verDirection, path.Count);
        }
        _field.SimpleBlowBrick(pieCell.fixedBrick);

        List<int> delays = new List<int>();
        List<CellData> targets = new List<CellData>();
        for (int i = 0; i < path.Count; i++)
        {
            if (path[i].isEnabled)
            {
                targets.Add(path[i]);
                delays.Add((i + 1) * CELL_STEP_TIME);
            }
        }
        HitCells(targets, delays, null);
    }

    /// <summary>
    /// A boomerang moved towards a neighbour is used up: it hits the neighbour and then bounces
    /// over a few random cells that can take a hit.
    /// </summary>
    public void Boomerang(CellData boomerangCell, int horDirection, int verDirection)
    {
        _field.SimpleBlowBrick(boomerangCell.fixedBrick);

        List<CellData> bounceCells = new List<CellData>();
        CellData first = _field.GetCell(boomerangCell.row + verDirection, boomerangCell.col + horDirection, true);
        if (first != null && first.isEnabled)
        {
            bounceCells.Add(first);
        }

        List<CellData> candidates = new List<CellData>();
        foreach (CellData cell in _field.cells)
        {
            if (cell != first && cell != boomerangCell && CanTakeHit(cell))
            {
                candidates.Add(cell);
            }
        }
        candidates.Shuffle();
        for (int i = 0; i < candidates.Count && bounceCells.Count < BOOMERANG_BOUNCES; i++)
        {
            bounceCells.Add(candidates[i]);
        }

        List<int> bounceTimes = new List<int>();
        for (int i = 0; i < bounceCells.Count; i++)
        {
            bounceTimes.Add((i + 1) * BOOMERANG_FLIGHT_TIME);
        }
        if (listener != null)
        {
            listener.OnBoomerang(boomerangCell, bounceCells, bounceTimes);
        }
        HitCells(bounceCells, bounceTimes, null);
    }

    #endregion

    #region Combos

    /// <summary>
    /// Two special bricks swapped together: the view marks the combo, then the effect runs.
    /// </summary>
    public void OnSpecialCombo(Action effect, CellData targetCell)
    {
        if (listener != null)
        {
            listener.OnSpecialCombo(targetCell);
        }
        effect();
    }

    /// <summary>
    /// Line and line: both are used up, and the row and the column through the target are hit.
    /// </summary>
    public void Crosshit(CellData targetCell, List<CellData> consumedCells)
    {
        BlowConsumed(consumedCells, targetCell);
        if (listener != null)
        {
            listener.OnLineHit(false, targetCell, LINE_HIT_DURATION, 0);
            listener.OnLineHit(true, targetCell, LINE_HIT_DURATION, 0);
        }
        targetCell.TakeHit(HitType.FORCE);
        HitLine(targetCell, false, false);
        HitLine(targetCell, true, false);
    }

    /// <summary>
    /// Line and bomb: both are used up, and three rows and three columns around the target are hit.
    /// </summary>
    public void LargeCrossHit(CellData targetCell, List<CellData> consumedCells)
    {
        BlowConsumed(consumedCells, targetCell);
        if (listener != null)
        {
            listener.OnLargeCrossHit(targetCell);
        }

        List<CellData> targets = new List<CellData>();
        List<int> delays = new List<int>();
        foreach (CellData cell in _field.cells)
        {
            int dRow = Math.Abs(cell.row - targetCell.row);
            int dCol = Math.Abs(cell.col - targetCell.col);
            if (cell.isEnabled && (dRow <= 1 || dCol <= 1))
            {
                targets.Add(cell);
                // Along the band the cell lies in; cells in both bands take the nearer.
                int along = Math.Min(dRow <= 1 ? dCol : int.MaxValue, dCol <= 1 ? dRow : int.MaxValue);
                delays.Add(along * CELL_STEP_TIME);
            }
        }
        HitCells(targets, delays, null);
    }

    /// <summary>
    /// Line and colour bomb: the line is used up, every plain brick of the colour becomes a line
    /// brick, and all bricks of the colour are hit, so the new lines fire. The colour bomb goes
    /// last.
    /// </summary>
    public void LineColorBomb(ColorLibItem color, CellData bombCell, List<CellData> consumedCells)
    {
        BlowConsumed(consumedCells, bombCell);
        BrickData bomb = bombCell.fixedBrick;
        bomb.AddHitLock();

        List<CellData> targets = GetCellsOfColors(bombCell, new List<ColorLibItem> { color });
        foreach (CellData cell in targets)
        {
            SimpleBrickState simple = cell.fixedBrick.State as SimpleBrickState;
            if (simple != null)
            {
                if (UnityEngine.Random.value < 0.5f)
                {
                    simple.TransformToHorLine();
                }
                else
                {
                    simple.TransformToVerLine();
                }
            }
        }

        List<int> delays = GetTargetDelays(targets.Count);
        if (listener != null)
        {
            listener.OnColorBombHit(targets, delays, bombCell, color);
        }
        HitCells(targets, delays, color);
        BlowLockedBombAfter(bombCell, bomb, LastDelay(delays) + TARGET_STEP_TIME);
    }

    /// <summary>
    /// Colour bomb and colour bomb: both are used up and every cell of the board is hit, outwards
    /// from the target.
    /// </summary>
    public void HitEverything(CellData sourceCell, CellData targetCell)
    {
        BlowConsumed(new List<CellData> { sourceCell, targetCell }, targetCell);
        if (listener != null)
        {
            listener.OnHitEverything(targetCell);
        }

        List<CellData> targets = new List<CellData>();
        List<int> delays = new List<int>();
        foreach (CellData cell in _field.cells)
        {
            if (cell.isEnabled)
            {
                targets.Add(cell);
                delays.Add(Math.Max(Math.Abs(cell.row - targetCell.row), Math.Abs(cell.col - targetCell.col)) * CELL_STEP_TIME);
            }
        }
        HitCells(targets, delays, null);
    }

    /// <summary>
    /// Bomb and colour bomb: the bomb is used up, the plain bricks of both colours become bombs
    /// and every brick of the two colours is hit, so the new bombs blow. The colour bomb goes last.
    /// </summary>
    public void BombColorBomb(ColorLibItem firstColor, ColorLibItem secondColor, CellData bombCell, List<CellData> consumedCells)
    {
        BlowConsumed(consumedCells, bombCell);
        BrickData bomb = bombCell.fixedBrick;
        bomb.AddHitLock();

        int lastDelay = 0;
        foreach (ColorLibItem color in new List<ColorLibItem> { firstColor, secondColor })
        {
            List<CellData> targets = GetCellsOfColors(bombCell, new List<ColorLibItem> { color });
            foreach (CellData cell in targets)
            {
                SimpleBrickState simple = cell.fixedBrick.State as SimpleBrickState;
                if (simple != null)
                {
                    simple.TransformToBomb();
                }
            }

            List<int> delays = GetTargetDelays(targets.Count);
            for (int i = 0; i < delays.Count; i++)
            {
                delays[i] += lastDelay;
            }
            if (listener != null)
            {
                listener.OnColorBombHit(targets, delays, bombCell, color);
            }
            HitCells(targets, delays, color);
            lastDelay = Math.Max(lastDelay, LastDelay(delays));
        }
        BlowLockedBombAfter(bombCell, bomb, lastDelay + TARGET_STEP_TIME);
    }

    /// <summary>
    /// Bomb and bomb: both are used up and the 5x5 square around the target blows.
    /// </summary>
    public void DoubleBomb(CellData targetCell, CellData sourceCell)
    {
        BlowConsumed(new List<CellData> { targetCell, sourceCell }, targetCell);
        if (listener != null)
        {
            listener.OnCircleBoom(targetCell, 2);
        }
        targetCell.TakeHit(HitType.FORCE);
        HitSquare(targetCell, 2);
    }

    #endregion

    #region Super buffs

    /// <summary>
    /// Super buff on a plain, empty or covered cell: the cell and its four neighbours are hit.
    /// </summary>
    public void SimpleCrosshit(CellData cell)
    {
        if (listener != null)
        {
            listener.onSuperCellHit(cell);
        }

        List<CellData> targets = new List<CellData> { cell };
        List<int> delays = new List<int> { 0 };
        foreach (CellData neighbour in cell.GetCrossNeighbor())
        {
            if (neighbour.isEnabled)
            {
                targets.Add(neighbour);
                delays.Add(CELL_STEP_TIME);
            }
        }
        HitCells(targets, delays, null);
    }

    /// <summary>
    /// Super line: a band three cells wide along the line brick's direction is hit, all but the
    /// consumed cells (the line brick, which takes its own hit).
    /// </summary>
    public void LargeLineHit(bool isVertical, CellData cell, List<CellData> consumedCells)
    {
        if (listener != null)
        {
            listener.OnSuperLineHit(isVertical, cell, LINE_HIT_DURATION, 0);
        }

        List<CellData> targets = new List<CellData>();
        List<int> delays = new List<int>();
        foreach (CellData target in _field.cells)
        {
            int across = isVertical ? Math.Abs(target.col - cell.col) : Math.Abs(target.row - cell.row);
            int along = isVertical ? Math.Abs(target.row - cell.row) : Math.Abs(target.col - cell.col);
            if (target.isEnabled && across <= 1 && !consumedCells.Contains(target))
            {
                targets.Add(target);
                delays.Add(along * CELL_STEP_TIME);
            }
        }
        HitCells(targets, delays, null);
    }

    /// <summary>
    /// The cells a super colour bomb will hit, and the cells with bricks it spares (for tinting):
    /// every brick of the colours of the bricks next to the bomb.
    /// Returns { List&lt;CellData&gt; targets, List&lt;CellData&gt; tinted }.
    /// </summary>
    public object[] GetColorBombBoostAffectedCells(CellData cell)
    {
        List<ColorLibItem> colors = new List<ColorLibItem>();
        foreach (CellData neighbour in cell.GetCrossNeighbor())
        {
            if (neighbour.isEnabled && neighbour.fixedBrick != null && neighbour.fixedBrick.isColored
                && neighbour.fixedBrick.color != null && !colors.Contains(neighbour.fixedBrick.color))
            {
                colors.Add(neighbour.fixedBrick.color);
            }
        }

        List<CellData> targets = GetCellsOfColors(cell, colors);
        List<CellData> tinted = new List<CellData>();
        foreach (CellData other in _field.cells)
        {
            if (other != cell && other.isEnabled && other.fixedBrick != null && !targets.Contains(other))
            {
                tinted.Add(other);
            }
        }
        return new object[] { targets, tinted };
    }

    /// <summary>
    /// Super colour bomb: every target of GetColorBombBoostAffectedCells is hit, then the colour
    /// bomb blows and onDone is called.
    /// </summary>
    public void SuperColorBomb(CellData cell, Action<object[]> onDone)
    {
        BrickData bomb = cell.fixedBrick;
        bomb.AddHitLock();
        List<CellData> targets = (List<CellData>)GetColorBombBoostAffectedCells(cell)[0];
        List<int> delays = GetTargetDelays(targets.Count);
        if (listener != null)
        {
            listener.OnSuperColorBomb(cell);
            listener.OnSuperColorBombHit(targets, delays, cell);
        }
        HitCells(targets, delays, null);

        int endDelay = LastDelay(delays) + TARGET_STEP_TIME;
        BlowLockedBombAfter(cell, bomb, endDelay);
        _field.level.timeLineManager.Add(endDelay, param =>
        {
            if (onDone != null)
            {
                onDone(null);
            }
        });
    }

    #endregion

    #region Level boosts

    /// <summary>
    /// Machete: the brick turns into its special form.
    /// </summary>
    public void Transform(CellData cell)
    {
        ((ITransformableBrick)cell.fixedBrick.State).TransformByMachete();
        if (listener != null)
        {
            listener.OnMacheteTransform(cell);
        }
    }

    /// <summary>
    /// Shovel: every trash is dug out at once, whatever its level, and spills what it hides.
    /// </summary>
    public void Shovel()
    {
        foreach (CellData cell in _field.cells)
        {
            TrashCED trash = cell.GetElementData(typeof(TrashCED)) as TrashCED;
            if (trash != null)
            {
                trash.TakeShovelHit();
            }
        }
        if (listener != null)
        {
            listener.OnShovel();
        }
    }

    /// <summary>
    /// Pincers: every web is cut at once. One pincer starts below the middle of the board and
    /// visits the webs row by row.
    /// </summary>
    public void CutChains()
    {
        List<WebCED> webs = new List<WebCED>();
        foreach (CellData cell in _field.cells)
        {
            WebCED web = cell.GetElementData(typeof(WebCED)) as WebCED;
            if (web != null)
            {
                webs.Add(web);
            }
        }

        PincerEffectData pincer = new PincerEffectData((_field.MinCellCol + _field.MaxCellCol) / 2f, _field.MaxCellRow + 1);
        foreach (WebCED web in webs)
        {
            pincer.AddTarget(web.GetCell(), web.level);
            web.Cut();
        }

        if (listener != null)
        {
            listener.OnCutChains(new List<PincerEffectData> { pincer });
        }
    }

    /// <summary>
    /// Rocket: flies from the cell to the edge of the board (up for a vertical rocket, right for a
    /// horizontal one) and hits every cell on its way. Refused when nothing on the way can take a
    /// hit.
    /// </summary>
    public bool Rocket(Vector2 direction, CellData cell)
    {
        if (cell == null || !cell.isEnabled)
        {
            return false;
        }

        bool isVertical = direction.y != 0;
        bool isReversed = direction.x < 0 || direction.y < 0;
        int dRow = isVertical ? (isReversed ? 1 : -1) : 0;
        int dCol = isVertical ? 0 : (isReversed ? -1 : 1);

        List<CellData> targets = new List<CellData>();
        List<int> delays = new List<int>();
        bool hasTarget = false;
        for (CellData next = cell; next != null; next = _field.GetCell(next.row + dRow, next.col + dCol, true))
        {
            if (next.isEnabled)
            {
                targets.Add(next);
                delays.Add(Distance(next, cell) * CELL_STEP_TIME);
                hasTarget = hasTarget || CanTakeHit(next);
            }
        }
        if (!hasTarget)
        {
            return false;
        }

        if (listener != null)
        {
            listener.OnRocket(isVertical, isReversed, cell, targets[targets.Count - 1]);
        }
        HitCells(targets, delays, null);
        return true;
    }

    /// <summary>
    /// Swatter: every fly is swatted, flies hidden in trash are taken out, and no new fly comes.
    /// </summary>
    public void Swatter()
    {
        List<CellData> cells = new List<CellData>();
        List<int> delays = new List<int>();
        foreach (CellData cell in _field.cells)
        {
            FlyCED fly = cell.GetElementData(typeof(FlyCED)) as FlyCED;
            if (fly != null)
            {
                delays.Add(cells.Count * TARGET_STEP_TIME);
                cells.Add(cell);
                fly.TakeHit(HitType.FORCE, null);
            }

            TrashCED trash = cell.GetElementData(typeof(TrashCED)) as TrashCED;
            while (trash != null && trash.HasDrop(CellElementLibrary.ID_FLY, false))
            {
                trash.RemoveFromDrop(CellElementLibrary.ID_FLY, false);
            }
        }
        _field.flyManager.totalToGenerate = _field.flyManager.totalGenerated;

        if (listener != null)
        {
            listener.OnSwatter(cells, delays);
        }
    }

    /// <summary>
    /// Fan: every fog is blown away and fog hidden in trash is taken out.
    /// </summary>
    public void Fan()
    {
        List<CellData> cells = new List<CellData>();
        foreach (CellData cell in _field.cells)
        {
            FogCED fog = cell.GetElementData(typeof(FogCED)) as FogCED;
            if (fog != null)
            {
                cells.Add(cell);
                fog.TakeHit(HitType.FORCE, null);
            }

            TrashCED trash = cell.GetElementData(typeof(TrashCED)) as TrashCED;
            while (trash != null && trash.HasDrop(CellElementLibrary.ID_FOG, false))
            {
                trash.RemoveFromDrop(CellElementLibrary.ID_FOG, false);
            }
        }

        if (listener != null)
        {
            listener.OnFan(cells);
        }
    }

    /// <summary>
    /// Sprawl line: along the cell's row (or column) every cell gets a full-grown sprawler, or has
    /// its sprawler grown full. Refused when no cell of the line changes.
    /// </summary>
    public bool SprawlLine(Vector2 direction, CellData cell)
    {
        if (cell == null || !cell.isEnabled)
        {
            return false;
        }

        bool isVertical = direction.y != 0;
        List<CellData> line = new List<CellData> { cell };
        line.AddRange(isVertical ? cell.GetTopLine() : cell.GetLeftLine());
        line.AddRange(isVertical ? cell.GetBottomLine() : cell.GetRightLine());

        List<CellData> affected = new List<CellData>();
        List<int> timings = new List<int>();
        foreach (CellData target in line)
        {
            if (!target.isEnabled || target.isEmpty)
            {
                continue;
            }

            SprawlerCED sprawler = target.GetElementData(typeof(SprawlerCED)) as SprawlerCED;
            if (sprawler != null && sprawler.level < SprawlerCED.MAX_LEVEL)
            {
                sprawler.LevelUp(SprawlerCED.MAX_LEVEL);
            }
            else if (sprawler == null && !target.blocksBricks)
            {
                _field.SpawnCellElement(target, new CEDParamStruct { id = CellElementLibrary.ID_SPRAWLER, level = SprawlerCED.MAX_LEVEL });
            }
            else
            {
                continue;
            }
            affected.Add(target);
            timings.Add(Distance(target, cell) * CELL_STEP_TIME);
        }

        if (affected.Count == 0)
        {
            return false;
        }
        if (listener != null)
        {
            listener.OnSprawlLine(affected, timings);
        }
        return true;
    }

    /// <summary>
    /// Distillation: the 2x2 square from the cell takes the cell's colour, and when the
    /// distillation is over the four bricks are collected.
    /// </summary>
    public void Distillation(CellData cell)
    {
        ColorLibItem color = cell.fixedBrick.color;
        List<CellData> square = new List<CellData> { cell, cell.rightCell, cell.bottomCell, cell.bottomRightCell };
        foreach (CellData target in square)
        {
            if (target.fixedBrick.color != color)
            {
                target.fixedBrick.ChangeColor(color);
            }
        }

        int id = ++_lastEffectId;
        if (listener != null)
        {
            listener.OnDistillation(cell, color, DISTILLATION_DURATION, id);
        }
        HitCells(square, new List<int> { DISTILLATION_DURATION, DISTILLATION_DURATION, DISTILLATION_DURATION, DISTILLATION_DURATION }, color);
        _field.level.timeLineManager.Add(DISTILLATION_DURATION, param =>
        {
            if (listener != null)
            {
                listener.OnDistillationEnd(id);
            }
        });
    }

    /// <summary>
    /// Rewind: the level goes back to the snapshot before the last turn when it next updates.
    /// </summary>
    public void RewindBoostEffect()
    {
        _field.level.RewindEnqueued = true;
        if (listener != null)
        {
            listener.OnRewind();
        }
    }

    /// <summary>
    /// Darts: as many darts as the client settings give (dartsNum) hit random cells that can take a
    /// hit.
    /// </summary>
    public void Darts()
    {
        List<CellData> candidates = new List<CellData>();
        foreach (CellData cell in _field.cells)
        {
            if (CanTakeHit(cell))
            {
                candidates.Add(cell);
            }
        }
        candidates.Shuffle();

        int count = SettingsLibrary.Instance.client.dartsNum;
        List<CellData> targets = candidates.GetRange(0, Math.Min(count, candidates.Count));
        List<int> delays = GetTargetDelays(targets.Count);
        if (listener != null)
        {
            listener.OnDarts(targets, delays);
        }
        HitCells(targets, delays, null);
    }

    /// <summary>
    /// Lantern: the cell and its whole row and column are hit.
    /// </summary>
    public void LanternCrosshit(CellData cell)
    {
        if (listener != null)
        {
            listener.OnLanternHit(cell);
        }
        cell.TakeHit(HitType.FORCE);
        HitLine(cell, false, false);
        HitLine(cell, true, false);
    }

    /// <summary>
    /// Shuffle boost: only its own notice; the shuffle itself is asked for beside it.
    /// </summary>
    public void BoostShuffle()
    {
        if (listener != null)
        {
            listener.OnBoostShuffle();
        }
    }

    #endregion

    #region Rotation

    /// <summary>
    /// A rotator turns the bricks and fogs of its eight neighbours one place clockwise. The cells
    /// stay fall-locked while the view turns them.
    /// </summary>
    public void Rotate(CellData center)
    {
        CellData[] ring =
        {
            center.topCell, center.topRightCell, center.rightCell, center.bottomRightCell,
            center.bottomCell, center.bottomLeftCell, center.leftCell, center.topLeftCell
        };

        List<int> indexes = new List<int>();
        List<CellData> cells = new List<CellData>();
        for (int i = 0; i < ring.Length; i++)
        {
            CellData cell = ring[i];
            if (cell != null && cell.isEnabled && !cell.isEmpty && (cell.fixedBrick != null || cell.hasFog)
                && (!cell.blocksBricks || cell.hasFog) && !cell.hasRotator)
            {
                indexes.Add(i);
                cells.Add(cell);
            }
        }
        if (cells.Count < 2)
        {
            return;
        }

        int id = ++_lastEffectId;
        if (listener != null)
        {
            listener.OnRotation(center, indexes, new List<CellData>(cells), id);
        }

        List<BrickData> bricks = new List<BrickData>();
        List<FogCED> fogs = new List<FogCED>();
        foreach (CellData cell in cells)
        {
            bricks.Add(cell.fixedBrick);
            FogCED fog = cell.GetElementData(typeof(FogCED)) as FogCED;
            fogs.Add(fog);
            if (fog != null)
            {
                cell.OnElementTransferedOut(fog);
            }
            _field.fallManager.AddCellFallLock(cell);
        }

        for (int i = 0; i < cells.Count; i++)
        {
            CellData to = cells[(i + 1) % cells.Count];
            to.fixedBrick = bricks[i];
            if (bricks[i] != null)
            {
                bricks[i].FixToCell(to);
            }
        }
        for (int i = 0; i < cells.Count; i++)
        {
            CellData to = cells[(i + 1) % cells.Count];
            if (bricks[i] != null)
            {
                bricks[i].State.OnCellChanged();
            }
            if (fogs[i] != null)
            {
                to.AddElement(fogs[i]);
                fogs[i].OnChangeParentCell(to);
            }
        }

        _field.level.timeLineManager.Add(ROTATION_DURATION, param =>
        {
            foreach (CellData cell in cells)
            {
                _field.fallManager.RemoveCellFallLock(cell);
            }
            if (listener != null)
            {
                listener.OnRotationComplete(id);
            }
        });
    }

    #endregion

    #region Shuffle

    /// <summary>
    /// Moves the free coloured bricks to new places so that the board has no match and a move. If
    /// no such order turns up, the last one is kept and onDone tells whether it made matches (they
    /// are then set off); the caller retries a dead board. Asked for while bricks still fall, swap
    /// or match, the shuffle waits until the board has settled.
    /// </summary>
    public void Shuffle(Action<bool> onDone = null)
    {
        if (!_field.fallManager.IsStable || !_field.swapManager.IsStable || !_field.matchManager.IsStable)
        {
            _field.delayedEffectManager.Add(new MandatoryShuffle(this, onDone));
            return;
        }

        List<CellData> cells = new List<CellData>();
        List<BrickData> bricks = new List<BrickData>();
        Dictionary<BrickData, CellData> oldCellsByBricks = new Dictionary<BrickData, CellData>();
        foreach (CellData cell in _field.cells)
        {
            if (IsShufflable(cell))
            {
                cells.Add(cell);
                bricks.Add(cell.fixedBrick);
                oldCellsByBricks[cell.fixedBrick] = cell;
            }
        }
        if (cells.Count < 2)
        {
            if (onDone != null)
            {
                onDone(false);
            }
            return;
        }

        SwapSearchManager search = _field.swapManager.swapSearchManager;
        int shufflesWithoutRecolors = 0;
        for (int i = 0; i < FieldData.MAX_REARRANGE_COUNT; i++)
        {
            // Moving the same colours around may never give a move; then the plain bricks get new
            // colours, as when the board is first filled.
            if (shufflesWithoutRecolors > FieldData.MAX_SHUFFLES_WITHOUT_RECOLORS)
            {
                shufflesWithoutRecolors = 0;
                foreach (BrickData brick in bricks)
                {
                    if (brick.State is SimpleBrickState)
                    {
                        brick.ChangeColor(_field.level.GetRandomColor(brick.color));
                    }
                }
            }

            PlaceAvoidingLines(cells, bricks);
            shufflesWithoutRecolors++;

            if (_field.matchManager.GetMatchList().Count > 0)
            {
                continue;
            }
            search.RefreshMoves();
            if (search.HasAvailableMoves())
            {
                break;
            }
        }

        foreach (BrickData brick in bricks)
        {
            brick.State.OnCellChanged();
        }

        Action<object[]> complete = param => CompleteShuffle(cells, onDone);
        if (listener != null)
        {
            listener.OnShuffle(cells, oldCellsByBricks, complete);
        }
        else
        {
            complete(null);
        }
    }

    /// <summary>
    /// Puts the bricks into the cells in a random order, cell by cell, each taking the first brick
    /// left that does not line up three of a colour with what is already in place.
    /// </summary>
    private static void PlaceAvoidingLines(List<CellData> cells, List<BrickData> bricks)
    {
        List<BrickData> pool = new List<BrickData>(bricks);
        pool.Shuffle();
        foreach (CellData cell in cells)
        {
            cell.fixedBrick = null;
        }

        foreach (CellData cell in cells)
        {
            int pick = 0;
            for (int j = 0; j < pool.Count; j++)
            {
                if (!LinesUp(cell, pool[j].color))
                {
                    pick = j;
                    break;
                }
            }
            BrickData brick = pool[pick];
            pool.RemoveAt(pick);
            cell.fixedBrick = brick;
            brick.FixToCell(cell, false);
        }
    }

    private static bool LinesUp(CellData cell, ColorLibItem color)
    {
        return RunOf(cell.leftCell, color, c => c.leftCell) + RunOf(cell.rightCell, color, c => c.rightCell) >= 2
            || RunOf(cell.topCell, color, c => c.topCell) + RunOf(cell.bottomCell, color, c => c.bottomCell) >= 2;
    }

    private static int RunOf(CellData cell, ColorLibItem color, Func<CellData, CellData> next)
    {
        int count = 0;
        for (; cell != null && HasBrickOfColor(cell, color); cell = next(cell))
        {
            count++;
        }
        return count;
    }

    private void CompleteShuffle(List<CellData> cells, Action<bool> onDone)
    {
        if (listener != null)
        {
            listener.OnShuffleComplete();
        }

        bool causeMatches = _field.matchManager.GetMatchList().Count > 0;
        if (causeMatches)
        {
            _field.matchManager.MatchEverything();
        }
        if (onDone != null)
        {
            onDone(causeMatches);
        }
    }

    /// <summary>
    /// Coloured bricks lying free in cells that allow swaps; caterpillars, runes and locusts keep
    /// their place, as they do for the glove.
    /// </summary>
    private static bool IsShufflable(CellData cell)
    {
        BrickData brick = cell.fixedBrick;
        return brick != null && cell.isEnabled && cell.AllowsSwap && brick.AllowsSwap && !cell.coversBricks
            && brick.isColored && !(brick.State is CaterpillarBrickState || brick.State is RuneBrickState || brick.State is LocustBrickState);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Cells other than the source holding a coloured brick of one of the colours, nearest first.
    /// </summary>
    private List<CellData> GetCellsOfColors(CellData source, List<ColorLibItem> colors)
    {
        List<CellData> result = new List<CellData>();
        foreach (CellData cell in _field.cells)
        {
            if (cell == source || !cell.isEnabled)
            {
                continue;
            }
            foreach (ColorLibItem color in colors)
            {
                if (HasBrickOfColor(cell, color))
                {
                    result.Add(cell);
                    break;
                }
            }
        }
        SortByDistance(result, source);
        return result;
    }

    private static bool HasBrickOfColor(CellData cell, ColorLibItem color)
    {
        return color != null && cell.fixedBrick != null && cell.fixedBrick.isColored && cell.fixedBrick.color == color;
    }

    private static void SortByDistance(List<CellData> cells, CellData from)
    {
        cells.Sort((a, b) => Distance(a, from).CompareTo(Distance(b, from)));
    }

    private static int Distance(CellData a, CellData b)
    {
        return Math.Abs(a.row - b.row) + Math.Abs(a.col - b.col);
    }

    private static List<int> GetTargetDelays(int count)
    {
        List<int> delays = new List<int>();
        for (int i = 0; i < count; i++)
        {
            delays.Add((i + 1) * TARGET_STEP_TIME);
        }
        return delays;
    }

    private static int LastDelay(List<int> delays)
    {
        int last = 0;
        foreach (int delay in delays)
        {
            last = Math.Max(last, delay);
        }
        return last;
    }

    /// <summary>
    /// A cell a boost can usefully hit, as BoostManager.CanHit: no fly, and a cover, treasure, trash
    /// or a brick that is not indestructible.
    /// </summary>
    private static bool CanTakeHit(CellData cell)
    {
        return cell.isEnabled && !cell.hasFly
            && (cell.coversBricks || cell.hasTreasure || cell.hasTrash || (cell.fixedBrick != null && !cell.fixedBrick.isIndestructible));
    }

    /// <summary>
    /// Hits the row or column through the epicenter outwards, the epicenter excluded. With
    /// cellBlasts the view is told of each cell as the line reaches it.
    /// </summary>
    private void HitLine(CellData epicenter, bool isVertical, bool cellBlasts)
    {
        List<CellData> targets = new List<CellData>();
        List<int> delays = new List<int>();
        foreach (CellData cell in isVertical
                     ? Concat(epicenter.GetTopLine(), epicenter.GetBottomLine())
                     : Concat(epicenter.GetLeftLine(), epicenter.GetRightLine()))
        {
            if (cell.isEnabled)
            {
                targets.Add(cell);
                delays.Add(Distance(cell, epicenter) * CELL_STEP_TIME);
            }
        }
        HitCells(targets, delays, null, cellBlasts);
    }

    private static IEnumerable<CellData> Concat(IEnumerable<CellData> first, IEnumerable<CellData> second)
    {
        foreach (CellData cell in first)
        {
            yield return cell;
        }
        foreach (CellData cell in second)
        {
            yield return cell;
        }
    }

    /// <summary>
    /// Hits the square within radius around the epicenter, the epicenter excluded.
    /// </summary>
    private void HitSquare(CellData epicenter, int radius)
    {
        List<CellData> targets = new List<CellData>();
        List<int> delays = new List<int>();
        foreach (CellData cell in _field.cells)
        {
            int distance = Math.Max(Math.Abs(cell.row - epicenter.row), Math.Abs(cell.col - epicenter.col));
            if (cell != epicenter && cell.isEnabled && distance <= radius)
            {
                targets.Add(cell);
                delays.Add(distance * CELL_STEP_TIME);
            }
        }
        HitCells(targets, delays, null);
    }

    /// <summary>
    /// Forced hits, each after its delay; a cell waiting for its hit is fall-locked, so nothing
    /// falls in or out before it comes.
    /// </summary>
    private void HitCells(List<CellData> cells, List<int> delays, ColorLibItem color, bool cellBlasts = false)
    {
        for (int i = 0; i < cells.Count; i++)
        {
            CellData cell = cells[i];
            if (delays[i] <= 0)
            {
                HitCell(cell, color, cellBlasts);
                continue;
            }

            _field.fallManager.AddCellFallLock(cell);
            _field.level.timeLineManager.Add(delays[i], param =>
            {
                HitCell(cell, color, cellBlasts);
                _field.fallManager.RemoveCellFallLock(cell);
            });
        }
    }

    private void HitCell(CellData cell, ColorLibItem color, bool cellBlast)
    {
        if (cellBlast && listener != null)
        {
            listener.OnLineHitCellBlast(cell);
        }
        cell.TakeHit(HitType.FORCE, color);
    }

    /// <summary>
    /// Used-up special bricks of a combo are blown without their own effect; the view shows their
    /// score at the combo's cell.
    /// </summary>
    private void BlowConsumed(List<CellData> consumedCells, CellData mainCell)
    {
        if (listener != null)
        {
            listener.SetScoreRedirection(consumedCells, mainCell);
        }
        foreach (CellData cell in consumedCells)
        {
            if (cell.fixedBrick != null)
            {
                _field.SimpleBlowBrick(cell.fixedBrick);
            }
        }
    }

    /// <summary>
    /// The colour bomb stays, hit-locked and with its cell fall-locked, until its targets are hit;
    /// then it is blown.
    /// </summary>
    private void BlowLockedBombAfter(CellData bombCell, BrickData bomb, int delay)
    {
        _field.fallManager.AddCellFallLock(bombCell);
        _field.level.timeLineManager.Add(delay, param =>
        {
            bomb.RemoveHitLock();
            if (bombCell.fixedBrick == bomb)
            {
                _field.SimpleBlowBrick(bomb);
            }
            _field.fallManager.RemoveCellFallLock(bombCell);
        });
    }

    #endregion
}
