using System.Collections.Generic;

/// <summary>
/// Keeps the flies of the board, brings new ones by the fly generator (special generator 7) after
/// the user's swaps, and chooses where each fly goes so that no two land on the same cell.
/// </summary>
public class FlyManager : BaseGenerator, IActor
{
    private FieldData _field;
    private ActorManager _manager;
    /// <summary>
    /// Destinations already given out this turn, by fly.
    /// </summary>
    private readonly Dictionary<FlyCED, CellData> _destinations = new Dictionary<FlyCED, CellData>();

    public ActorManager Manager
    {
        get { return _manager; }
        set { _manager = value; }
    }

    public void Init(FieldData field)
    {
        _field = field;
    }

    public void Load()
    {
        LoadParams(_field.level.LibItem.GetSpecialGeneratorById(SpecialGeneratorLibrary.ID_FLY));
        _field.actorManager.Add(this);
    }

    public void Register(FlyCED fly)
    {
        currentAliveCount++;
    }

    public void Unregister(FlyCED fly)
    {
        _destinations.Remove(fly);
        if (currentAliveCount > 0)
        {
            currentAliveCount--;
        }
    }

    /// <summary>
    /// New flies may still come in this level.
    /// </summary>
    public bool CanPossiblyGenerate()
    {
        return totalGenerated < totalToGenerate && probability > 0;
    }

    /// <summary>
    /// Played after the flies have flown: maybe one new fly, on a free plain brick.
    /// </summary>
    public void Play()
    {
        _destinations.Clear();
        if (!IsReadyToGenerate())
        {
            return;
        }

        List<CellData> cells = GetFreeCells();
        if (cells.Count == 0)
        {
            return;
        }

        totalGenerated++;
        // Register counts it alive.
        _field.SpawnCellElement(cells.GetRandomElement(), new CEDParamStruct { id = CellElementLibrary.ID_FLY });
    }

    /// <summary>
    /// A random free cell with a plain brick, other than the fly's own and those other flies head
    /// to; null when there is none.
    /// </summary>
    public CellData GetDestinationCell(FlyCED fly)
    {
        List<CellData> cells = GetFreeCells();
        if (cells.Count == 0)
        {
            return null;
        }

        // A player ahead of the level's luck rule gets flies on the bricks of the moves he has,
        // unless the client settings let this turn pass (flyNegativeLuckIgnoreChance, in percent).
        if (_field.level.luckManager.GetLuck(false) < 0
            && UnityEngine.Random.Range(0, 100) >= SettingsLibrary.Instance.client.flyNegativeLuckIgnoreChance)
        {
            List<CellData> moveCells = new List<CellData>();
            foreach (MoveData move in _field.swapManager.swapSearchManager.AvailableMoves)
            {
                foreach (CellData cell in move.cells)
                {
                    if (cells.Contains(cell) && !moveCells.Contains(cell))
                    {
                        moveCells.Add(cell);
                    }
                }
            }
            if (moveCells.Count > 0)
            {
                cells = moveCells;
            }
        }

        CellData target = cells.GetRandomElement();
        _destinations[fly] = target;
        return target;
    }

    private List<CellData> GetFreeCells()
    {
        List<CellData> result = new List<CellData>();
        foreach (CellData cell in _field.cells)
        {
            if (cell.isEnabled && !cell.hasFly && !cell.coversBricks && !cell.blocksBricks && cell.fallLockCount == 0
                && cell.fixedBrick != null && cell.fixedBrick.State is SimpleBrickState
                && !_destinations.ContainsValue(cell))
            {
                result.Add(cell);
            }
        }
        return result;
    }

    public void Clear()
    {
        _destinations.Clear();
        totalGenerated = 0;
        currentAliveCount = 0;
        if (_manager != null)
        {
            _manager.Remove(this);
            _manager = null;
        }
    }
}
