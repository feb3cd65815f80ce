/*
 * Holds the state of one board cell: its grid position, links to its eight neighbours, a list of
 * cell elements, the brick it holds and many flags that those elements set on it. Elements enter
 * and leave through AddElement, RemoveElement and TransferElementFrom. These keep the
 * brick-blocker count and the fall-modifier list in step, and notify the listener and the field's
 * fall manager. Falling runs in three stages: DefineFallTopCell and DefineFallBottomCell link
 * cells into fall chains, UpdateModifiersCache folds the brick and the modifiers into cached
 * flags, and the TestIs methods read only those caches and the lock counters. TakeHit passes a hit
 * through the elements by layer and to the brick, while the line and neighbour iterators walk the
 * links lazily.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class CellData
{
    /// <summary>
    /// Explicit feedback flag behind HasFeedback, which also reports true when the fixed brick's
    /// state is an IFeedbacker.
    /// </summary>
    private bool _hasFeedback;
    public FieldData field;
    public int row;
    public int col;

    /// <summary>
    /// Direct grid links, null at the board edge; the neighbour and line iterators follow them and
    /// stop at the first null.
    /// </summary>
    public CellData topCell;
    public CellData leftCell;
    public CellData rightCell;
    public CellData bottomCell;
    public CellData topLeftCell;
    public CellData topRightCell;
    public CellData bottomLeftCell;
    public CellData bottomRightCell;

    public bool hasCaterpillarRoad;
    public bool isEmpty;

    public bool isEnabled;
    public bool hasGenerator;
    public bool hasFloor;
    public bool hasTransparentBody;
    public bool hasWeb;
    public bool hasSpiderLeg;
    public bool hasTrash;
    public bool hasTreasure;
    public bool hasChameleon;
    public bool hasRotator;
    public bool hasFog;
    public bool hasRuneReceiver;
    public bool hasLocustReceiver;
    public bool hasCaterpillarReceiver;
    /// <summary>
    /// Set by CheckCaterpillarReservation once interestedCaterpillar accepts this cell, and counted
    /// by HasAnyMechanic.
    /// </summary>
    public bool isReservedForCaterpillar;
    public bool hasShell;
    public bool hasShellLeaf;
    public bool hasSprawler;
    public bool hasColorShell;
    public bool hasFly;
    public bool hasSpiderBody;
    public bool isColorPortal;
    public bool hasPregeneratedNut;
    public bool hasNut;
    public bool hasJug;

    /// <summary>
    /// Mirrors _brickBlockers &gt; 0, which AddElement, RemoveElement and OnElementTransferedOut keep up
    /// to date.
    /// </summary>
    public bool blocksBricks;
    /// <summary>
    /// True while _brickCovers is above zero; coversBrickLevel holds the level passed to the most
    /// recent AddBrickCover.
    /// </summary>
    public bool coversBricks;
    public int coversBrickLevel;
    /// <summary>
    /// A fall-through cell is stepped over when DefineFallTopCell and DefineFallBottomCell search
    /// up or down for the next cell.
    /// </summary>
    public bool isFallThrough;

    /// <summary>
    /// Portal links override the normal column fall: topPortal.inCell becomes the fall source and
    /// bottomPortal.outCell the fall target.
    /// </summary>
    public PortalData topPortal;
    public PortalData bottomPortal;

    public ICellDataListener listener;

    public CaterpillarBrickState interestedCaterpillar;

    public GeneratorCED generator;
    public List<BaseCellElementData> elements;

    /// <summary>
    /// Next cell up and down in the fall chain, set by DefineFallTopCell and DefineFallBottomCell;
    /// null means there is no source or no target.
    /// </summary>
    public CellData fallTopCell;
    public CellData fallBottomCell;

    /// <summary>
    /// Zero makes TestIsAbleToPassOutBrick return false in both modes, and
    /// TestIsValidForBrickFallIn accepts a diagonal fall only when this is 1.
    /// </summary>
    public int fallIncomingBrickSourceType;
    /// <summary>
    /// While above zero the cell neither lets its brick fall out nor accepts a brick falling in.
    /// </summary>
    public int fallLockCount;

    /// <summary>
    /// fixedBrick rests in the cell, incomingBrick is passing through it during a fall, and
    /// outcomingBrick is the one FallOutBrick last released.
    /// </summary>
    public BrickData fixedBrick;
    public BrickData incomingBrick;
    public BrickData outcomingBrick;

    /// <summary>
    /// Count of held elements with blocksBricks set, so the public flag stays true until the last
    /// such element leaves; with two blocking elements it is 2, and removing one leaves the flag
    /// set.
    /// </summary>
    private int _brickBlockers;
    private int _brickCovers;
    /// <summary>
    /// While above zero TakeHit ignores every hit, so AddHitLock and RemoveHitLock have to come in
    /// pairs.
    /// </summary>
    private int _hitLockCount;
    /// <summary>
    /// The elements that implement ICellFallModifier, kept apart so UpdateModifiersCache does not
    /// scan every element.
    /// </summary>
    private List<ICellFallModifier> _fallModifiers;
    /// <summary>
    /// Results of the last UpdateModifiersCache call; they are stale after the brick, isEnabled or
    /// a modifier changes, until that method runs again.
    /// </summary>
    private bool _cachedAbleToPassInBrickVer;
    private bool _cachedAbleToPassInBrickDiag;
    private bool _cachedModifiersAllowToPassOutBrickVer;
    private bool _cachedModifiersAllowToPassOutBrickDiag;

    /// <summary>
    /// False as soon as any element forbids swapping; otherwise the answer is isEnabled, so a
    /// disabled cell never allows a swap.
    /// </summary>
    public bool AllowsSwap
    {
        get
        {
            for (int i = 0; i < elements.Count; i++)
                if (!elements[i].IsAllowSwap)
                    return false;
            return isEnabled;
        }
    }

    /// <summary>
    /// The setter only controls the explicit flag, so it cannot switch the property off while the
    /// fixed brick's state is an IFeedbacker.
    /// </summary>
    public bool HasFeedback
    {
        get { return _hasFeedback || (fixedBrick != null && fixedBrick.State is IFeedbacker); }
        set { _hasFeedback = value; }
    }

    /// <summary>
    /// Both lists are created once here and only emptied later, so they are never null.
    /// </summary>
    public CellData(FieldData field, int row, int col)
    {
        this.field = field;
        this.row = row;
        this.col = col;
        elements = new List<BaseCellElementData>();
        _fallModifiers = new List<ICellFallModifier>();
    }

    /// <summary>
    /// Resets only a subset of flags and links, leaving elements, bricks and counters as they are;
    /// Clear does the full reset.
    /// </summary>
    public void Load()
    {
        isEnabled = false;
        hasGenerator = false;
        hasFloor = false;
        topPortal = null;
        bottomPortal = null;
        hasRotator = false;
        hasChameleon = false;
        hasFly = false;
        HasFeedback = false;
        hasNut = false;
    }

    public void Clear()
    {
        // Elements are told of their removal before the flags and counters below are zeroed,
        // because their OnRemovedFromCell writes to this cell (FlyCED calls RemoveBrickCover); the
        // counters are then forced to zero whatever those calls left.
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].OnRemovedFromCell();
            elements[i].Clear();
        }

        isEnabled = false;
        hasGenerator = false;
        hasFloor = false;
        hasFly = false;
        hasFog = false;
        hasSpiderBody = false;
        hasRuneReceiver = false;
        HasFeedback = false;
        hasWeb = false;
        hasTrash = false;
        hasTreasure = false;
        isColorPortal = false;
        hasCaterpillarReceiver = false;
        hasLocustReceiver = false;
        isReservedForCaterpillar = false;
        coversBricks = false;
        coversBrickLevel = 0;
        hasShell = false;
        hasShellLeaf = false;
        hasColorShell = false;
        hasTransparentBody = false;
        isFallThrough = false;
        hasSprawler = false;
        hasPregeneratedNut = false;
        hasNut = false;
        hasRotator = false;
        hasChameleon = false;
        hasSpiderLeg = false;
        blocksBricks = false;
        listener = null;
        interestedCaterpillar = null;
        topPortal = null;
        bottomPortal = null;
        fallTopCell = null;
        fallBottomCell = null;
        generator = null;
        fallIncomingBrickSourceType = 0;
        fixedBrick = null;
        incomingBrick = null;
        outcomingBrick = null;
        elements.Clear();
        _fallModifiers.Clear();
        fallLockCount = 0;
        _brickBlockers = 0;
        _hitLockCount = 0;
        _brickCovers = 0;
    }

    /// <summary>
    /// Finds where a brick falling into this cell comes from: a generator cell has no source above,
    /// and a cell with topPortal takes the portal's inCell.
    /// </summary>
    public void DefineFallTopCell()
    {
        if (hasGenerator)
        {
            fallTopCell = null;
            return;
        }

        if (topPortal != null)
        {
            fallTopCell = topPortal.inCell;
            return;
        }

        // Walks upward past disabled and fall-through cells: if the cell above is disabled and the
        // one above that is enabled, that second cell becomes the source.
        fallTopCell = topCell;
        while (fallTopCell != null && (!fallTopCell.isEnabled || fallTopCell.isFallThrough))
        {
            fallTopCell = fallTopCell.topCell;
        }

        // A source with a bottomPortal sends its bricks through the portal, so it cannot feed this
        // cell directly.
        if (fallTopCell != null && fallTopCell.bottomPortal != null)
        {
            fallTopCell = null;
        }
    }

    /// <summary>
    /// Mirrors DefineFallTopCell: the portal's outCell wins, and otherwise the search walks down
    /// past disabled and fall-through cells.
    /// </summary>
    public void DefineFallBottomCell()
    {
        if (bottomPortal != null)
        {
            fallBottomCell = bottomPortal.outCell;
            return;
        }

        fallBottomCell = bottomCell;
        while (fallBottomCell != null && (!fallBottomCell.isEnabled || fallBottomCell.isFallThrough))
        {
            fallBottomCell = fallBottomCell.bottomCell;
        }

        if (fallBottomCell != null)
        {
            // A generator cell or a portal exit takes its bricks only from its generator or
            // portal, so linking to it here would disagree with that cell's own fallTopCell.
            if (fallBottomCell.hasGenerator || fallBottomCell.topPortal != null)
            {
                fallBottomCell = null;
            }
        }
    }

    /// <summary>
    /// Out flags start from the brick's own TestIsValidForFall, in flags also require isEnabled,
    /// and each modifier can only turn a flag off. With a single FloorCED and no brick,
    /// out-diagonal stays true and out-vertical becomes false, so a brick can leave only
    /// diagonally.
    /// </summary>
    public void UpdateModifiersCache()
    {
        _cachedModifiersAllowToPassOutBrickDiag = fixedBrick == null || fixedBrick.TestIsValidForFall(true);
        _cachedModifiersAllowToPassOutBrickVer = fixedBrick == null || fixedBrick.TestIsValidForFall(false);
        _cachedAbleToPassInBrickDiag = isEnabled && (fixedBrick == null || fixedBrick.TestIsValidForFall(true));
        _cachedAbleToPassInBrickVer = isEnabled && (fixedBrick == null || fixedBrick.TestIsValidForFall(false));
        foreach (ICellFallModifier modifier in _fallModifiers)
        {
            _cachedModifiersAllowToPassOutBrickDiag =
                _cachedModifiersAllowToPassOutBrickDiag && modifier.TestIsAllowsBrickFallOut(true);
            _cachedModifiersAllowToPassOutBrickVer =
                _cachedModifiersAllowToPassOutBrickVer && modifier.TestIsAllowsBrickFallOut(false);
            _cachedAbleToPassInBrickDiag = _cachedAbleToPassInBrickDiag && modifier.TestIsAllowsBrickFallIn(true);
            _cachedAbleToPassInBrickVer = _cachedAbleToPassInBrickVer && modifier.TestIsAllowsBrickFallIn(false);
        }
    }

    /// <summary>
    /// Reads only the cache, and a zero fallIncomingBrickSourceType refuses in both modes.
    /// </summary>
    public bool TestIsAbleToPassOutBrick(bool diagonalMode)
    {
        if (diagonalMode)
        {
            return (fallIncomingBrickSourceType != 0 && _cachedModifiersAllowToPassOutBrickDiag);
        }

        return (fallIncomingBrickSourceType != 0 && _cachedModifiersAllowToPassOutBrickVer);
    }

    public bool TestIsAbleToPassInBrick(bool diagonalMode)
    {
        return diagonalMode ? _cachedAbleToPassInBrickDiag : _cachedAbleToPassInBrickVer;
    }

    /// <summary>
    /// continueMode tests the brick passing through (incomingBrick) instead of the resting one
    /// (fixedBrick). After that, a fall lock or the cached modifier flag for the mode can still
    /// refuse.
    /// </summary>
    public bool TestIsValidForBrickFallOut(bool diagonalMode, bool continueMode)
    {
        if (continueMode && incomingBrick == null)
        {
            return false;
        }

        if (!continueMode && fixedBrick == null)
        {
            return false;
        }

        if (fallLockCount > 0)
        {
            return false;
        }

        if (diagonalMode)
        {
            if (!_cachedModifiersAllowToPassOutBrickDiag)
            {
                return false;
            }
        }
        else
        {
            if (!_cachedModifiersAllowToPassOutBrickVer)
            {
                return false;
            }
        }


        return true;
    }

    /// <summary>
    /// Only an empty, unlocked and enabled cell accepts a brick, and a diagonal entry also needs
    /// fallIncomingBrickSourceType equal to 1.
    /// </summary>
    public bool TestIsValidForBrickFallIn(bool diagonalMode)
    {
        if (incomingBrick != null || fixedBrick != null || fallLockCount > 0 || !isEnabled)
        {
            return false;
        }

        if (diagonalMode && fallIncomingBrickSourceType != 1)
        {
            return false;
        }

        return diagonalMode ? _cachedAbleToPassInBrickDiag : _cachedAbleToPassInBrickVer;
    }

    /// <summary>
    /// Moves the brick that TestIsValidForBrickFallOut checked with the same continueMode into
    /// outcomingBrick and empties its slot.
    /// </summary>
    public void FallOutBrick(bool continueMode)
    {
        if (continueMode)
        {
            outcomingBrick = incomingBrick;
            incomingBrick = null;
            return;
        }

        outcomingBrick = fixedBrick;
        fixedBrick = null;
    }

    /// <summary>
    /// Offers the hit in three passes: front fog, then every front element, then the brick and the
    /// back elements. The first element returning true ends the hit, but the brick's hit does not,
    /// so back elements are still hit after the brick.
    /// </summary>
    public void TakeHit(int hitType, ColorLibItem hitColor = null, BaseMatchData fromMatch = null)
    {
        if (_hitLockCount > 0)
            return;

        // Sorts by layer, highest first, into a new list assigned back to elements. OrderBy keeps
        // equal layers in insertion order and Reverse flips them, so the later-added of two
        // same-layer elements is hit first.
        elements = elements.OrderBy(o => o.layer).Reverse().ToList();

        // Front fog is tried on its own first, so it shields every other front element.
        foreach (BaseCellElementData elem in elements)
        {
            if (elem.isFront && elem is FogCED)
            {
                // Returning right after a true result also ends the enumeration once an element
                // such as ColorShellCED or FlyCED has removed itself from this list.
                if (elem.TakeHit(hitType, hitColor))
                {
                    return;
                }
            }
        }

        foreach (BaseCellElementData elem in elements)
        {
            if (elem.isFront)
            {
                if (elem.TakeHit(hitType, hitColor))
                {
                    return;
                }
            }
        }

        if (fixedBrick != null)
        {
            fixedBrick.TakeHit(hitType, hitColor, fromMatch);
        }

        foreach (BaseCellElementData elem in elements)
        {
            if (!elem.isFront)
            {
                if (elem.TakeHit(hitType, hitColor))
                {
                    return;
                }
            }
        }
    }

    public void AddHitLock()
    {
        _hitLockCount++;
    }

    public void RemoveHitLock()
    {
        _hitLockCount--;
    }

    /// <summary>
    /// The element leaves the list and is told it left; it is cleared only at the end, after the
    /// listener and fall manager have been notified while it still holds its state.
    /// </summary>
    public void RemoveElement(BaseCellElementData element)
    {
        if (element == null)
        {
            return;
        }

        // blocksBricks drops only when the count reaches zero, so another blocking element keeps
        // it set.
        if (element.blocksBricks)
        {
            _brickBlockers--;
            if (_brickBlockers == 0)
            {
                blocksBricks = false;
            }
        }

        elements.Remove(element);
        element.OnRemovedFromCell();

        if (listener != null)
        {
            listener.OnCellElementRemoved(element);
        }

        if (element is ICellFallModifier)
        {
            _fallModifiers.Remove(element as ICellFallModifier);
            field.fallManager.OnCellFallModifierChanged(this, true);
        }

        element.Clear();
    }

    /// <summary>
    /// A null element is ignored, which covers factory IDs that produce no element. A fall modifier
    /// is registered and reported to the fall manager before the listener hears of the element.
    /// </summary>
    public void AddElement(BaseCellElementData element)
    {
        if (element == null)
        {
            return;
        }

        if (element.blocksBricks)
        {
            _brickBlockers++;
            blocksBricks = true;
        }

        elements.Add(element);
        if (element is ICellFallModifier)
        {
            _fallModifiers.Add(element as ICellFallModifier);
            field.fallManager.OnCellFallModifierChanged(this, false);
        }

        if (listener != null)
        {
            listener.OnCellElementAdded(element);
        }
    }

    /// <summary>
    /// Same bookkeeping as RemoveElement but without OnRemovedFromCell and Clear, because the
    /// element goes on in another cell through TransferElementFrom.
    /// </summary>
    public void OnElementTransferedOut(BaseCellElementData element)
    {
        if (element.blocksBricks)
        {
            _brickBlockers--;
            if (_brickBlockers == 0)
            {
                blocksBricks = false;
            }
        }

        elements.Remove(element);
        if (listener != null)
        {
            listener.OnCellElementRemoved(element);
        }

        if (element is ICellFallModifier)
        {
            _fallModifiers.Remove(element as ICellFallModifier);
            field.fallManager.OnCellFallModifierChanged(this, true);
        }
    }

    /// <summary>
    /// Matches the exact runtime type, so a subclass does not match its base type, and returns the
    /// first such element or null.
    /// </summary>
    public BaseCellElementData GetElementData(Type elementClass)
    {
        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i].GetType() == elementClass)
            {
                return elements[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Order matters: the element leaves the source, joins this cell, and only then gets
    /// OnChangeParentCell, which in FlyCED still reads the old cell to move its flags. Nothing
    /// happens when the source has no element of that type.
    /// </summary>
    public void TransferElementFrom(CellData cell, Type elementClass)
    {
        BaseCellElementData element = cell.GetElementData(elementClass);
        if (element == null)
        {
            return;
        }

        cell.OnElementTransferedOut(element);
        AddElement(element);
        element.OnChangeParentCell(this);
    }

    /// <summary>
    /// Recomputes hasFog from the element list instead of relying on the flag.
    /// </summary>
    public void RefreshHasFog()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i] is FogCED)
            {
                hasFog = true;
                return;
            }
        }

        hasFog = false;
    }

    /// <summary>
    /// Covers are counted, but the level is overwritten by each call and not restored on removal;
    /// after two covers are added and one removed, coversBricks is still true.
    /// </summary>
    public void AddBrickCover(int level)
    {
        _brickCovers++;
        coversBrickLevel = level;
        coversBricks = true;
    }

    public void RemoveBrickCover()
    {
        _brickCovers--;
        coversBricks = _brickCovers != 0;
    }

    /// <summary>
    /// Forwards to every element that implements IFeedbacker, then to the fixed brick's state if it
    /// does too; FeedbackOff and FeedbackImpulse follow the same pattern.
    /// </summary>
    public void FeedbackOn()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i] is IFeedbacker)
                (elements[i] as IFeedbacker).FeedbackOn();
        }

        if (fixedBrick != null && fixedBrick.State is IFeedbacker)
        {
            (fixedBrick.State as IFeedbacker).FeedbackOn();
        }
    }

    public void FeedbackOff()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i] is IFeedbacker)
                (elements[i] as IFeedbacker).FeedbackOff();
        }

        if (fixedBrick != null && fixedBrick.State is IFeedbacker)
        {
            (fixedBrick.State as IFeedbacker).FeedbackOff();
        }
    }

    public void FeedbackImpulse()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i] is IFeedbacker)
                (elements[i] as IFeedbacker).FeedbackImpulse();
        }

        if (fixedBrick != null && fixedBrick.State is IFeedbacker)
        {
            (fixedBrick.State as IFeedbacker).FeedbackImpulse();
        }
    }

    /// <summary>
    /// Reserves this cell when the caterpillar accepts it, then passes the caterpillar along the
    /// road; the chain stops at the first cell whose movement test fails or where the road ends.
    /// </summary>
    public void CheckCaterpillarReservation()
    {
        if (interestedCaterpillar != null && interestedCaterpillar.TestIsValidForMovement(this, true))
        {
            isReservedForCaterpillar = true;
            CheckNeightbourForCaterpillar();
        }
    }

    public void CheckNeightbourForCaterpillar()
    {
        if (isReservedForCaterpillar && NextCaterpillarCell != null)
        {
            NextCaterpillarCell.interestedCaterpillar = interestedCaterpillar;
            NextCaterpillarCell.CheckCaterpillarReservation();
        }
    }

    /// <summary>
    /// Found through this cell's CaterpillarRoadCED; null when there is no road element or it has
    /// no next road.
    /// </summary>
    public CellData NextCaterpillarCell
    {
        get
        {
            CaterpillarRoadCED temp = GetElementData(typeof(CaterpillarRoadCED)) as CaterpillarRoadCED;
            if (temp != null)
            {
                if (temp.nextRoad != null)
                {
                    return temp.nextRoad.GetCell();
                }
            }

            return null;
        }
    }

    public CellData PrevCaterpillarCell
    {
        get
        {
            CaterpillarRoadCED temp = GetElementData(typeof(CaterpillarRoadCED)) as CaterpillarRoadCED;
            if (temp != null)
            {
                if (temp.prevRoad != null)
                {
                    return temp.prevRoad.GetCell();
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Drops only the resting brick reference, leaving incomingBrick and outcomingBrick alone.
    /// </summary>
    public void LoseBrick()
    {
        fixedBrick = null;
    }

    /// <summary>
    /// True when any listed flag is set; hasShell, hasColorShell, hasFloor and hasGenerator are not
    /// among them.
    /// </summary>
    public bool HasAnyMechanic
    {
        get
        {
            if (hasWeb)
            {
                return true;
            }

            if (hasSpiderLeg)
            {
                return true;
            }

            if (hasTrash)
            {
                return true;
            }

            if (hasTreasure)
            {
                return true;
            }

            if (hasChameleon)
            {
                return true;
            }

            if (hasRotator)
            {
                return true;
            }

            if (hasFog)
            {
                return true;
            }

            if (isReservedForCaterpillar)
            {
                return true;
            }

            if (hasShellLeaf)
            {
                return true;
            }

            if (hasSprawler)
            {
                return true;
            }

            if (hasFly)
            {
                return true;
            }

            if (hasSpiderBody)
            {
                return true;
            }

            if (isColorPortal)
            {
                return true;
            }

            if (hasPregeneratedNut)
            {
                return true;
            }

            if (hasNut)
            {
                return true;
            }

            if (blocksBricks)
            {
                return true;
            }

            if (coversBricks)
            {
                return true;
            }

            if (isFallThrough)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Row then column, for example "[3,4]".
    /// </summary>
    public override string ToString()
    {
        return string.Format("[{0},{1}]", row, col);
    }

    /// <summary>
    /// The orthogonal neighbours in the order top, left, right, bottom, then the diagonals,
    /// skipping missing links.
    /// </summary>
    public IEnumerable<CellData> GetNeighbor()
    {
        foreach (CellData cell in GetCrossNeighbor())
        {
            yield return cell;
        }
        foreach (CellData cell in GetObliqueNeighbor())
        {
            yield return cell;
        }
    }

    public IEnumerable<CellData> GetCrossNeighbor()
    {
        if (topCell != null)
        {
            yield return topCell;
        }

        if (leftCell != null)
        {
            yield return leftCell;
        }

        if (rightCell != null)
        {
            yield return rightCell;
        }

        if (bottomCell != null)
        {
            yield return bottomCell;
        }
    }

    public IEnumerable<CellData> GetObliqueNeighbor()
    {
        if (topLeftCell != null)
        {
            yield return topLeftCell;
        }

        if (topRightCell != null)
        {
            yield return topRightCell;
        }

        if (bottomLeftCell != null)
        {
            yield return bottomLeftCell;
        }

        if (bottomRightCell != null)
        {
            yield return bottomRightCell;
        }
    }

    /// <summary>
    /// Whole lines out to the board edge or the first missing link, in the order top, right,
    /// bottom, left, without this cell.
    /// </summary>
    public IEnumerable<CellData> GetCross()
    {
        foreach (CellData cell in GetTopLine())
        {
            yield return cell;
        }

        foreach (CellData cell in GetRightLine())
        {
            yield return cell;
        }

        foreach (CellData cell in GetBottomLine())
        {
            yield return cell;
        }

        foreach (CellData cell in GetLeftLine())
        {
            yield return cell;
        }
    }

    /// <summary>
    /// Adds to GetCross each diagonal neighbour with its two outward lines. On a fully linked grid
    /// the result is the three rows and three columns centred on this cell, each cell once and this
    /// cell excluded.
    /// </summary>
    public IEnumerable<CellData> GetTripleCross()
    {
        foreach (CellData cell in GetTopLine())
        {
            yield return cell;
        }

        foreach (CellData cell in GetRightLine())
        {
            yield return cell;
        }

        foreach (CellData cell in GetBottomLine())
        {
            yield return cell;
        }

        foreach (CellData cell in GetLeftLine())
        {
            yield return cell;
        }

        if (topRightCell != null)
        {
            yield return topRightCell;
            foreach (CellData cell in topRightCell.GetTopLine())
            {
                yield return cell;
            }

            foreach (CellData cell in topRightCell.GetRightLine())
            {
                yield return cell;
            }
        }

        if (topLeftCell != null)
        {
            yield return topLeftCell;
            foreach (CellData cell in topLeftCell.GetTopLine())
            {
                yield return cell;
            }

            foreach (CellData cell in topLeftCell.GetLeftLine())
            {
                yield return cell;
            }
        }

        if (bottomRightCell != null)
        {
            yield return bottomRightCell;
            foreach (CellData cell in bottomRightCell.GetBottomLine())
            {
                yield return cell;
            }

            foreach (CellData cell in bottomRightCell.GetRightLine())
            {
                yield return cell;
            }
        }

        if (bottomLeftCell != null)
        {
            yield return bottomLeftCell;
            foreach (CellData cell in bottomLeftCell.GetBottomLine())
            {
                yield return cell;
            }

            foreach (CellData cell in bottomLeftCell.GetLeftLine())
            {
                yield return cell;
            }
        }
    }

    /// <summary>
    /// Lazy walk upward through topCell links that yields nothing when topCell is null; the other
    /// three line methods do the same in their own direction.
    /// </summary>
    public IEnumerable<CellData> GetTopLine()
    {
        CellData nextCell = topCell;
        while (nextCell != null)
        {
            yield return nextCell;
            nextCell = nextCell.topCell;
        }
    }

    public IEnumerable<CellData> GetRightLine()
    {
        CellData nextCell = rightCell;
        while (nextCell != null)
        {
            yield return nextCell;
            nextCell = nextCell.rightCell;
        }
    }

    public IEnumerable<CellData> GetBottomLine()
    {
        CellData nextCell = bottomCell;
        while (nextCell != null)
        {
            yield return nextCell;
            nextCell = nextCell.bottomCell;
        }
    }

    public IEnumerable<CellData> GetLeftLine()
    {
        CellData nextCell = leftCell;
        while (nextCell != null)
        {
            yield return nextCell;
            nextCell = nextCell.leftCell;
        }
    }

    /// <summary>
    /// Scans every field cell and keeps enabled ones within Manhattan distance radius, this cell
    /// included at distance 0. With radius 1 that is this cell plus up to four orthogonal
    /// neighbours, because diagonals lie at distance 2.
    /// </summary>
    public IEnumerable<CellData> GetAround(int radius = 1)
    {
        foreach (CellData cell in field.cells)
        {
            if (cell != null && cell.isEnabled)
            {
                int dist = Mathf.Abs(row - cell.row) + Mathf.Abs(col - cell.col);
                if (dist <= radius)
                {
                    yield return cell;
                }
            }
        }
    }
}
