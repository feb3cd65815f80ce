using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A brick on the board: its library item and colour, its state (the behaviour of its kind), the
/// cell it is fixed to or the cells it falls between, and an optional brick element (star,
/// marker). Hits go to the state; the view listens through listener.
/// </summary>
public class BrickData
{
    /// <summary>
    /// Fall speeds in cells per ms (per ms squared), when the client settings give none: a falling
    /// brick starts at rest and speeds up to the maximum.
    /// </summary>
    private const float FALL_ACCELERATION = 0.0001f;
    private const float FALL_MAX_SPEED = 0.02f;

    /// <summary>
    /// State of each brick id of the brick library, built by Init once the library is loaded.
    /// </summary>
    private static Dictionary<int, Func<IBrickState>> _stateFactories;

    public FieldData field;
    public BrickLibItem libItem;
    public ColorLibItem color;
    public IBrickDataListener listener;

    public bool isColored;
    public bool isRandomlyColored;
    public bool isIndestructible;
    public bool reactsToPreswap;
    public bool isRune;
    public bool isLocust;
    public bool isCaterpillar;
    public bool isBailer;
    public bool isPregenerated;
    public bool isHidden;

    public CellData sourceCell;
    public CellData destCell;
    public float floatRow;
    public float floatCol;
    public bool fallIsActive;
    public PortalData lastPassedPortal;
    public int passedPortalCount;

    private CellData _fixedCell;
    private IBrickState _state;
    private IBrickElement _brickElement;
    private int _hitLockCount;
    private float _fallSpeed;
    private int _passedCellCount;

    /// <summary>
    /// Maps every brick of the brick library to the state of its kind. Runs after the brick
    /// library has been filled (LibraryData.Init); a library brick with no known kind is reported.
    /// </summary>
    public static void Init()
    {
        _stateFactories = new Dictionary<int, Func<IBrickState>>();
        foreach (int id in BrickLibrary.Instance.itemsDict.Keys)
        {
            Func<IBrickState> factory = GetStateFactory(id);
            if (factory == null)
            {
                Debug.LogWarning("Brick " + id + " has no brick state");
                continue;
            }
            _stateFactories[id] = factory;
        }
    }

    private static Func<IBrickState> GetStateFactory(int id)
    {
        switch (id)
        {
            case BrickLibrary.ID_SIMPLE:
            case BrickLibrary.ID_BAILER:
                return () => new SimpleBrickState();
            case BrickLibrary.ID_LINE:
                return () => new LineBrickState();
            case BrickLibrary.ID_BOMB:
                return () => new BombBrickState();
            case BrickLibrary.ID_COLOR_BOMB:
                return () => new ColorBombBrickState();
            case BrickLibrary.ID_PIE:
                return () => new PieBrickState();
            case BrickLibrary.ID_BOOMERANG:
                return () => new BoomerangBrickState();
            case BrickLibrary.ID_SWISSKNIFE:
                return () => new SwissknifeBrickState();
            case BrickLibrary.ID_SPRAWLER:
                return () => new SprawlerBrickState();
            case BrickLibrary.ID_FALL_GUIDABLE:
                return () => new RuneBrickState();
            case BrickLibrary.ID_ANTILINE:
                return () => new AntilineBrickState();
            case BrickLibrary.ID_GARBAGE:
                return () => new GarbageBrickState();
            case BrickLibrary.ID_LOCUST:
                return () => new LocustBrickState();
            case BrickLibrary.ID_TIMER_BOMB:
                return () => new TimerBombBrickState();
            case BrickLibrary.ID_FISH:
                return () => new FishBrickState();
            case BrickLibrary.ID_CATERPILLAR:
                return () => new CaterpillarBrickState();
        }
        return null;
    }

    public IBrickState State
    {
        get { return _state; }
    }

    public CellData FixedCell
    {
        get { return _fixedCell; }
    }

    public IBrickElement BrickElement
    {
        get { return _brickElement; }
    }

    public IBrickElement Element
    {
        get { return _brickElement; }
    }

    public bool hasMark
    {
        get { return _brickElement is MarkerBrickElement; }
    }

    /// <summary>
    /// Set while a super buff is applied to the brick.
    /// </summary>
    public bool IsSuper { get; set; }

    /// <summary>
    /// Caterpillars keep to their road, and junk cannot be moved by the player.
    /// </summary>
    public bool AllowsSwap
    {
        get { return !isCaterpillar && !(_state is GarbageBrickState) && !(_state is AntilineBrickState); }
    }

    /// <summary>
    /// A colour id of 0 gives a coloured brick a random colour of the level.
    /// </summary>
    public void Load(BrickParams source, FieldData fieldData)
    {
        field = fieldData;
        libItem = BrickLibrary.Instance.GetItem(source.id);
        if (libItem == null || _stateFactories == null || !_stateFactories.ContainsKey(source.id))
        {
            throw new Exception("Unknown brick id " + source.id);
        }

        isPregenerated = source.isPregenerated;
        isHidden = source.isHidden;
        if (libItem.colored)
        {
            int colorId = source.state != null && source.state.color != 0 ? source.state.color : source.color;
            isRandomlyColored = colorId == 0;
            color = colorId != 0 ? ColorLibrary.Instance.GetItem(colorId) : field.level.GetRandomColor();
        }
        else
        {
            color = null;
        }
        SetState(_stateFactories[source.id](), source);

        if (source.element != null)
        {
            IBrickElement element = BrickElementFactory.GetElementByID(source.element.id);
            element.Init(this, field, source);
            AddBrickElement(element);
        }
    }

    /// <summary>
    /// The brick turns into another kind (a match or the machete made a special brick of it). It
    /// keeps its colour if the new kind is coloured.
    /// </summary>
    public void ChangeState(IBrickState state, int brickId)
    {
        libItem = BrickLibrary.Instance.GetItem(brickId);
        if (!libItem.colored)
        {
            color = null;
        }
        if (_state != null)
        {
            _state.Clear();
        }
        SetState(state, null);
    }

    private void SetState(IBrickState state, BrickParams source)
    {
        int id = libItem.id;
        isRune = id == BrickLibrary.ID_FALL_GUIDABLE;
        isLocust = id == BrickLibrary.ID_LOCUST;
        isCaterpillar = id == BrickLibrary.ID_CATERPILLAR;
        isBailer = id == BrickLibrary.ID_BAILER;
        isIndestructible = isRune || isCaterpillar;
        reactsToPreswap = false;
        isColored = libItem.colored && color != null;
        _state = state;
        _state.Load(this, source);
    }

    public void FixToCell(CellData cell, bool notify = true)
    {
        _fixedCell = cell;
        floatRow = cell.row;
        floatCol = cell.col;
        if (notify && listener != null)
        {
            listener.OnBrickPositionChange(false, true, false);
        }
    }

    public void ChangeColor(ColorLibItem newColor)
    {
        color = newColor;
        isColored = libItem.colored && color != null;
        if (listener != null)
        {
            listener.OnColorChanged();
        }
    }

    /// <summary>
    /// Caterpillars only walk their road; every other brick falls, straight or diagonally.
    /// </summary>
    public bool TestIsValidForFall(bool diagonalMode, bool continueMode = false)
    {
        return !isCaterpillar;
    }

    /// <summary>
    /// Starts a fall into toCell from the cell the brick is fixed to, or, in continueMode, from the
    /// cell it has just passed. A brick falling through a portal reappears just above toCell.
    /// </summary>
    public void MakeFall(CellData toCell, bool diagonalMode, bool continueMode, bool firePortal)
    {
        CellData fromCell = continueMode ? destCell : _fixedCell;
        sourceCell = fromCell;
        destCell = toCell;
        _fixedCell = null;
        if (firePortal && fromCell != null)
        {
            lastPassedPortal = fromCell.bottomPortal;
            passedPortalCount++;
            floatRow = toCell.row - 1;
            floatCol = toCell.col;
        }

        fallIsActive = true;
        if (!continueMode)
        {
            _fallSpeed = 0;
            _passedCellCount = 0;
            if (listener != null)
            {
                listener.OnBrickPositionChange(false, false, true);
            }
        }
    }

    /// <summary>
    /// A brick dropped in by a generator cell starts one cell above it.
    /// </summary>
    public void StartFallFromGenerator(CellData cell)
    {
        _fixedCell = null;
        sourceCell = null;
        destCell = cell;
        floatRow = cell.row - 1;
        floatCol = cell.col;
        _fallSpeed = 0;
        _passedCellCount = 0;
        fallIsActive = true;
        if (listener != null)
        {
            listener.OnBrickPositionChange(true, false, false);
        }
    }

    /// <summary>
    /// Moves the brick towards destCell; onLand is called when it gets there (the fall manager
    /// then lets it fall on or fixes it).
    /// </summary>
    public void UpdateFall(int timePassed, Action<BrickData> onLand)
    {
        ControlLibrary.ControlClient client = SettingsLibrary.Instance.client;
        float acceleration = client != null && client.brickFallAcceleration > 0 ? client.brickFallAcceleration : FALL_ACCELERATION;
        float maxSpeed = client != null && client.brickFallMaxVelocity > 0 ? client.brickFallMaxVelocity : FALL_MAX_SPEED;
        _fallSpeed = Mathf.Min(_fallSpeed + acceleration * timePassed, maxSpeed);
        float step = _fallSpeed * timePassed;
        float dRow = destCell.row - floatRow;
        float dCol = destCell.col - floatCol;
        float distance = Mathf.Max(Mathf.Abs(dRow), Mathf.Abs(dCol));
        if (step < distance)
        {
            floatRow += dRow / distance * step;
            floatCol += dCol / distance * step;
            if (listener != null)
            {
                listener.OnBrickPositionChange(false, false, false);
            }
            return;
        }

        floatRow = destCell.row;
        floatCol = destCell.col;
        fallIsActive = false;
        _passedCellCount++;
        if (listener != null)
        {
            listener.OnBrickPositionChange(false, false, false);
        }
        onLand(this);
    }

    /// <summary>
    /// The fall has ended in destCell, which the fall manager has already given the brick.
    /// </summary>
    public void Land()
    {
        CellData cell = destCell;
        sourceCell = null;
        destCell = null;
        fallIsActive = false;
        FixToCell(cell);
        if (listener != null)
        {
            listener.OnBrickLand(_passedCellCount);
        }
        _state.OnCellChanged();
    }

    public void ResetPortalInfo()
    {
        lastPassedPortal = null;
        passedPortalCount = 0;
    }

    /// <summary>
    /// A hit-locked brick (swapping, or firing its own effect) ignores hits.
    /// </summary>
    public void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (_hitLockCount > 0)
        {
            return;
        }
        _state.TakeHit(hitType, hitColor, fromMatch);
    }

    public void AddHitLock()
    {
        _hitLockCount++;
    }

    public void RemoveHitLock()
    {
        if (_hitLockCount > 0)
        {
            _hitLockCount--;
        }
    }

    public void ShowHint(HintType type, bool needAdditive = false)
    {
        if (listener != null)
        {
            listener.ShowHint(type, needAdditive);
        }
    }

    public void AddBrickElement(IBrickElement element)
    {
        _brickElement = element;
        if (listener != null)
        {
            listener.OnBrickElementAdded(element);
        }
    }

    public void RemoveBrickElement()
    {
        if (_brickElement == null)
        {
            return;
        }

        IBrickElement element = _brickElement;
        _brickElement = null;
        element.Clear();
        if (listener != null)
        {
            listener.OnBrickElementRemoved(element);
        }
    }

    /// <summary>
    /// The brick has been blown (scored): its element is blown with it.
    /// </summary>
    public void OnBlow()
    {
        if (_brickElement != null)
        {
            _brickElement.OnBlow();
        }
    }

    /// <summary>
    /// The brick leaves the board; a forced simple removal takes the view away at once.
    /// </summary>
    public void OnRemove(bool isForcedSimple)
    {
        if (listener != null)
        {
            listener.OnBrickBlow(isForcedSimple);
        }
        _state.Clear();
    }

    public void Clear()
    {
        if (_brickElement != null)
        {
            _brickElement.Clear();
            _brickElement = null;
        }
        listener = null;
        _fixedCell = null;
        sourceCell = null;
        destCell = null;
        fallIsActive = false;
        _hitLockCount = 0;
    }

    public BrickParams SaveToObject()
    {
        return new BrickParams
        {
            id = libItem.id,
            color = color != null ? color.id : 0,
            isPregenerated = isPregenerated,
            isHidden = isHidden,
            state = _state.SaveToObject(),
            element = _brickElement != null ? _brickElement.SaveToObject() : null
        };
    }
}
