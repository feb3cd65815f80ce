/*
 * Drives brick falling on the field grid. Load builds fall links and gives each cell a source
 * rank: 3 for a generator, 2 when fed straight from above, 1 when fed diagonally, 0 otherwise.
 * When modifiers or portals change, ranks are recomputed down the columns, and falls are triggered
 * in the cells whose rank changed. A fall pulls a brick into an empty cell or pushes one out of a
 * filled cell, trying straight first and then both diagonals. Update moves falling bricks, and on
 * landing a brick either continues onward or becomes fixed and triggers matching.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FallManager
{
	private FieldData _field;

	/// <summary>
	/// Number of falls in progress. It rises on each fall start or generated brick, drops on each
	/// landing, and never goes below zero.
	/// </summary>
	private int _brickFallCount;

	/// <summary>
	/// Number of cells whose fallLockCount is above zero; together with the fall count it decides
	/// IsStable.
	/// </summary>
	private int _fallLockedCellCount;

    public List<PortalData> portals;

    private bool _isLoaded;

    public bool dontTriggerFalls = false;

    public void Init(FieldData field)
    {
        _field = field;

        portals = new List<PortalData>();
    }

	public void Load()
	{
		// Must be set before the link update, which returns early while the field is not loaded.
		_isLoaded = true;
		UpdateCellsFallLinks();
        UpdateCellBrickSources();
    }

	public void UpdateCellsFallLinks()
	{
		if (!_isLoaded)
		{
			return;
		}
		foreach (CellData cell in _field.cells)
		{
			cell.DefineFallTopCell();
			cell.DefineFallBottomCell();
		}
	}

    private void UpdateCellBrickSources()
    {
        // The first pass refreshes every cell's cache before any propagation reaches a
        // neighbouring cell.
        foreach (CellData cell in _field.cells)
        {
            cell.UpdateModifiersCache();
        }

        foreach (CellData cell in _field.cells)
        {
            cell.UpdateModifiersCache();

			if (cell.hasGenerator && cell.TestIsAbleToPassInBrick(false))
			{
				PropagateCellBrickSource(cell, 3);
            }
        }
    }

    private void PropagateCellBrickSource(CellData targetCell, int targetType)
	{
		// A rank only rises, so the recursion stops at cells that already rank equal or higher. A
		// cell first reached diagonally (1) and later straight (2) is upgraded and propagates
		// again.
		if (targetCell.fallIncomingBrickSourceType >= targetType)
		{
			return;
		}

        targetCell.fallIncomingBrickSourceType = targetType;
        
        if (targetType > 0)
        {
            if (targetCell.TestIsAbleToPassOutBrick(false))
			{
				var checkCell = targetCell.fallBottomCell;
				if (checkCell != null && checkCell.TestIsAbleToPassInBrick(false))
				{
					PropagateCellBrickSource(checkCell, 2);
				}
			}

			if (targetCell.TestIsAbleToPassOutBrick(true))
			{
				var checkCell = targetCell.bottomLeftCell;
				if (checkCell != null && checkCell.TestIsAbleToPassInBrick(true))
				{
					PropagateCellBrickSource(checkCell, 1);
				}

				checkCell = targetCell.bottomRightCell;
				if (checkCell != null && checkCell.TestIsAbleToPassInBrick(true))
				{
					PropagateCellBrickSource(checkCell, 1);
				}
			}
		}
	}

	/// <summary>
	/// Each cell first tries to push its brick down, then tries to pull one in.
	/// </summary>
	public void Start()
	{
		foreach (CellData cell in _field.cells)
		{
			TryFallOutBrickFromCell(cell);
			TryFallInBrickToCell(cell, false);
		}
	}

	private bool TryFallOutBrickFromCell(CellData fromCell, bool continueMode = false)
	{
        if (dontTriggerFalls)
			return false;
            
		if (TryMakeBrickFall(fromCell, fromCell.fallBottomCell, false, continueMode))
		{
			return true;
		}
		// The diagonal side is picked at random and the other side is tried second, so neither
		// side is favoured.
		var isLeft = GetRandomBool();
		CellData checkCell = isLeft ? fromCell.bottomLeftCell : fromCell.bottomRightCell;
        if (TryMakeBrickFall(fromCell, checkCell, true, continueMode))
		{
			return true;
		}
		checkCell = isLeft ? fromCell.bottomRightCell : fromCell.bottomLeftCell;
        if (TryMakeBrickFall(fromCell, checkCell, true, continueMode))
		{
			return true;
		}
        return false;
	}

	private bool TryMakeBrickFall(CellData fromCell, CellData toCell, bool diagonalMode, bool continueMode)
	{
		if (fromCell == null || !fromCell.TestIsValidForBrickFallOut(diagonalMode, continueMode))
		{
			return false;
		}
		if (toCell == null || !toCell.TestIsValidForBrickFallIn(diagonalMode))
		{
			return false;
		}
        if (toCell.isReservedForCaterpillar)//caterpillar reserved the brick empty brick on fallpath
        {
            return false;
        }
        // In continue mode the brick is the one still arriving in fromCell, which lets a landing
        // brick keep falling without stopping.
        var brick = continueMode ? fromCell.incomingBrick : fromCell.fixedBrick;
		if (brick == null || !brick.TestIsValidForFall(diagonalMode, continueMode))
		{
			return false;
		}
        // A portal below that is closed, or closes now, blocks the fall.
        if (TryClosePortal(fromCell.bottomPortal, brick))
        {
			return false;
        }
		_brickFallCount++;
		fromCell.FallOutBrick(continueMode);
		toCell.incomingBrick = brick;
        var brickHasToFirePortal = fromCell.bottomPortal != null;
		brick.MakeFall(toCell, diagonalMode, continueMode, brickHasToFirePortal);
		// After a chained fall, the vacated cell pulls in the next brick at once. A fresh fall
		// instead locks its source cell for 5 to 29 time units, since the int Range excludes 30.
		if (continueMode)
		{
			TryFallInBrickToCell(fromCell);
		}
		else
		{
			SetCellLockTimeout(fromCell, UnityEngine.Random.Range(5, 30));
		}
		_field.matchManager.Trigger(brick);
		AudioManager.Instance.PlaySound("Level/drop_gems", false, 0.05f);
		return true;
	}

    private bool TryClosePortal(PortalData portal, BrickData infoBrick)
    {
        if (portal == null)
            return false;

        if (portal.isClosed)//the portal is already closed
            return true;

        // Closing a portal recomputes its out cell's rank and tries to refill that cell. The fall
        // still reports blocked.
        if (infoBrick.lastPassedPortal == portal || //the brick passes through the last portal occupies
            infoBrick.passedPortalCount > portals.Count)//the brick passed through all the portals
        {
            portal.isClosed = true;
            
            UpdateCellBrickSourceType(portal.outCell);
            TryFallInBrickToCell(portal.outCell);

            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Recomputes a cell's rank from its upper neighbours, then recurses straight down and to both
    /// lower diagonals. The top-level call builds the list and refreshes the cache, and sub-calls
    /// share that list. After the whole recursion, the top-level call triggers falls in every cell
    /// whose rank changed.
    /// </summary>
    private void UpdateCellBrickSourceType(CellData targetCell, List<CellData> cellsToTrigger = null, bool subCallMode = false, bool needSoundFall = true)
	{
        if (targetCell == null || !targetCell.isEnabled)
		{
			return;
		}
		if (!subCallMode)
		{
			cellsToTrigger = new List<CellData>();
            targetCell.UpdateModifiersCache();
		}
		int checkType = 0;
		if (targetCell.hasGenerator)
		{
			checkType = 3;
		}
		else
		{
            if (targetCell.TestIsAbleToPassInBrick(false) &&
                targetCell.fallTopCell != null &&
                (targetCell.topPortal == null || !targetCell.topPortal.isClosed) &&
                targetCell.fallTopCell.TestIsAbleToPassOutBrick(false))
			{
				checkType = 2;
			}
			else if (targetCell.TestIsAbleToPassInBrick(true) && 
                ((targetCell.topLeftCell != null && targetCell.topLeftCell.TestIsAbleToPassOutBrick(true))
				|| (targetCell.topRightCell != null && targetCell.topRightCell.TestIsAbleToPassOutBrick(true))))
			{
				checkType = 1;
			}
		}
        

        // Only sub-calls stop on an unchanged rank; the starting cell always passes the check down
        // to its lower neighbours.
        if (checkType == targetCell.fallIncomingBrickSourceType && subCallMode)
		{
			return;
		}
        
		if (targetCell.fallIncomingBrickSourceType != checkType)
		{
			// A cell can be reached through several paths, so it is added only once.
			if (cellsToTrigger.IndexOf(targetCell) == -1)
			{
				cellsToTrigger.Add(targetCell);
			}
			targetCell.fallIncomingBrickSourceType = checkType;
		}
        
        UpdateCellBrickSourceType(targetCell.fallBottomCell, cellsToTrigger, true, needSoundFall);
		UpdateCellBrickSourceType(targetCell.bottomLeftCell, cellsToTrigger, true, needSoundFall);
		UpdateCellBrickSourceType(targetCell.bottomRightCell, cellsToTrigger, true, needSoundFall);
		if (!subCallMode)
		{
            // Falls start only after every rank is updated, so no fall runs against stale
            // neighbour ranks.
            for (int i = 0; i < cellsToTrigger.Count; i++)
			{
				TriggerFallsInCell(cellsToTrigger[i], needSoundFall);
			}
		}
	}

	/// <summary>
	/// A filled cell tries to push its brick out, and an empty one tries to pull one in.
	/// </summary>
	private void TriggerFallsInCell(CellData cell, bool needSoundFall = true)
	{
        if (dontTriggerFalls)
            return;

        if (!cell.blocksBricks && cell.interestedCaterpillar != null) //cell emptied
        {
            cell.CheckCaterpillarReservation();
        }
        if (cell.fixedBrick != null)
		{
			TryFallOutBrickFromCell(cell);
		}
		else
		{
			TryFallInBrickToCell(cell, needSoundFall);
		}
	}

	public void TryFallInBrickToCell(CellData targetCell, bool needSound = true)
	{
		if (targetCell == null)
			throw new Exception();
                
        if (dontTriggerFalls)
            return;

        // A cell reserved for a caterpillar takes no falling brick; it only advances the
        // caterpillar.
        if (targetCell.isReservedForCaterpillar)
		{
			if (targetCell.interestedCaterpillar.TestIsValidForMovement(targetCell))
			{
				targetCell.CheckNeightbourForCaterpillar();
				if (targetCell.PrevCaterpillarCell == targetCell.interestedCaterpillar.brick.FixedCell)
				{
					targetCell.interestedCaterpillar.TriggerMovements();
				}
			}
			return;
		}

		if (targetCell.hasGenerator)
		{
			TryGenerateAndFallInBrickToCell(targetCell);
			return;
		}

		if (TryMakeBrickFall(targetCell.fallTopCell, targetCell, false, false))
		{
			return;
		}
		var isLeft = GetRandomBool();
		CellData checkCell = isLeft ? targetCell.topLeftCell : targetCell.topRightCell;
		if (TryMakeBrickFall(checkCell, targetCell, true, false))
		{
			return;
		}
		checkCell = isLeft ? targetCell.topRightCell : targetCell.topLeftCell;
		if (TryMakeBrickFall(checkCell, targetCell, true, false))
		{
			return;
		}

		// When no brick could fall in, an interested caterpillar that can move here gets the cell
		// reserved and is triggered.
		if (targetCell.interestedCaterpillar != null && targetCell.interestedCaterpillar.TestIsValidForMovement(targetCell))//caterpillar reservation
		{
			if (!targetCell.isReservedForCaterpillar)
			{
				targetCell.isReservedForCaterpillar = true;
				targetCell.CheckNeightbourForCaterpillar();
				targetCell.interestedCaterpillar.TriggerMovements();
			}
			else
			{
				targetCell.interestedCaterpillar.TriggerMovements();
			}
		}
	}

	private void TryGenerateAndFallInBrickToCell(CellData targetCell)
	{
		if (!targetCell.TestIsValidForBrickFallIn(false))
		{
            return;
        }
		// Generation may return null, and then no fall starts and the count is left unchanged.
		BrickData brick = _field.generationManager.TryGenerateBrick(targetCell.generator);
		if (brick != null)
		{
			_field.AddBrick(brick);
			_brickFallCount++;
            targetCell.incomingBrick = brick;
            brick.StartFallFromGenerator(targetCell);
		}
	}

	public void Update(int timePassed)
	{
		// Skips walking the list entirely while no fall is counted.
		if (_brickFallCount <= 0)
		{
			return;
		}
		LinkedListNode<BrickData> node = _field.brickList.First;
		while (node != null)
		{
			BrickData brick = node.Value;
			// The next node is read before UpdateFall, so the walk does not depend on the current
			// node after the landing callback runs.
			LinkedListNode<BrickData> nextNode = node.Next;
			if (brick.fallIsActive)
			{
				brick.UpdateFall(timePassed, TryLandBrick);
			}
			node = nextNode;
		}
	}

	private void TryLandBrick(BrickData brick)
	{
		if (_brickFallCount > 0)
		{
			_brickFallCount--;
		}
		// Releases the cell the brick left so it stops holding an outgoing brick.
		if (brick.sourceCell != null)
		{
			brick.sourceCell.outcomingBrick = null;
		}
		CellData destCell = brick.destCell;
		// A rune landing on a rune receiver is fixed directly, with no onward fall and no match
		// trigger.
		if (brick.isRune && destCell.hasRuneReceiver)
		{
			destCell.incomingBrick = null;
			destCell.fixedBrick = brick;
			brick.Land();
			return;
		}
		// If the brick can keep falling from its destination, it is not landed yet.
		if (TryFallOutBrickFromCell(destCell, true))
		{
			return;
		}
		destCell.incomingBrick = null;
		destCell.fixedBrick = brick;
		brick.Land();
		_field.matchManager.Trigger(brick);
		_field.matchManager.MatchAtLanding(destCell);
	}

	public void Clear()
	{
		_isLoaded = false;
		_brickFallCount = 0;
        _fallLockedCellCount = 0;

        portals.Clear();
	}

	public void Cleanup()
	{
		_field = null;
	}

	/// <summary>
	/// True only when no bricks are falling and no cell holds a fall lock.
	/// </summary>
	public bool IsStable
	{
		get {
			return (_brickFallCount == 0 && _fallLockedCellCount == 0);
		}
	}

	private bool GetRandomBool()
	{
		return UnityEngine.Random.value < 0.5f;
	}

    public void LockAll(int duration)
    {
        for (int i = 0; i < _field.cells.Length; i++)
            SetCellLockTimeout(_field.cells[i], duration);
    }

	/// <summary>
	/// Each call adds one lock and schedules exactly one removal after the timeout, so overlapping
	/// timeouts on a cell stack.
	/// </summary>
	public void SetCellLockTimeout(CellData targetCell, int timeout, string source = null)
	{
		AddCellFallLock(targetCell);
        _field.level.timeLineManager.Add(timeout, RemoveCellFallLock, new object[]{ targetCell });
    }

    public void OnCellFallModifierChanged(CellData targetCell, bool needSoundFall = true)
    {
        UpdateCellBrickSourceType(targetCell, null, false, needSoundFall);
        TriggerFallsInCell(targetCell, needSoundFall);
    }

    public void AddCellFallLock(CellData targetCell)
	{
		// The field counter rises only on a cell's first lock. Two overlapping locks on one cell
		// count once.
		if (targetCell.fallLockCount == 0)
		{
			_fallLockedCellCount++;
		}
		targetCell.fallLockCount++;
	}

	public void RemoveCellFallLock(params object[] param)
	{
        CellData targetCell = (CellData)param[0];
        targetCell.fallLockCount--;

        // Once the last lock is removed, the cell resumes falling in or out, and it leaves the
        // field counter.
        if (targetCell.fallLockCount == 0)//no more locks
        {
            if (targetCell.fixedBrick != null)
            {
                TryFallOutBrickFromCell(targetCell);
            }
            else
            {
                TryFallInBrickToCell(targetCell);
            }

            if (_fallLockedCellCount > 0)
            {
                _fallLockedCellCount--;
            }
        }
    }

    public void AddPortal(CellData inCell, CellData outCell)
    {
        var portal = new PortalData
        {
            inCell = inCell,
            outCell = outCell
        };
        portals.Add(portal);

        // The in cell sees the portal below it and the out cell sees it above. TryClosePortal and
        // the rank update rely on these links.
        inCell.bottomPortal = portal;
        outCell.topPortal = portal;
    }

    public void OnAfterBoostUsed()
    {
        OpenPortals();
    }

    public void OnEndTurnAfterSwap()
    {
        OpenPortals();
    }


    /// <summary>
    /// Lands a brick where it is headed, with no onward fall and no match trigger. Runes are
    /// rejected.
    /// </summary>
    public void ForceLandBrick(BrickData brick)
    {
		if (brick.isRune)
			throw new Exception("must not force landing of a rune");

		if (_brickFallCount > 0)
		{
			_brickFallCount--;
		}
		if (brick.sourceCell != null)
		{
			brick.sourceCell.outcomingBrick = null;
		}
		CellData destCell = brick.destCell;
		destCell.incomingBrick = null;
		destCell.fixedBrick = brick;
		brick.Land();
    }

    public void OpenPortals()
    {
        if (portals.Count == 0)
            return;

        foreach (var portal in portals)
        {
            // Only closed portals reopen, and each gets its out cell's rank recomputed, which
            // triggers any falls that result.
            if (portal.isClosed)
            {
                portal.isClosed = false;
                UpdateCellBrickSourceType(portal.outCell);
            }
        }

        // Portal info is reset on every brick, so passing counts start over after reopening.
        for (var node = _field.brickList.First; node != null; node = node.Next)
        {
            node.Value.ResetPortalInfo();
        }
    }

    public bool HasOpenedPortals()
    {
        foreach (var portal in portals)
        {
            if (!portal.isClosed)
                return true;
        }

        return false;
    }

    internal void ClosePortalsAndUpdateFalls()
    {
        foreach (var portal in portals)
        {
            if (!portal.isClosed)
            {
                portal.isClosed = true;
                UpdateCellBrickSourceType(portal.outCell);
            }
        }
        
        // After closing every portal, all cells retry their falls against the new ranks.
        Start();
    }
}
