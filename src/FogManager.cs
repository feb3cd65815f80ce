using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the fogs of the board. Fog spreads: at the end of a turn in which no fog was destroyed,
/// one fog grows onto a free neighbouring cell.
/// </summary>
public class FogManager : IActor
{
    private FieldData _field;
    private ActorManager _manager;
    private readonly List<FogCED> _fogs = new List<FogCED>();
    /// <summary>
    /// The level has fog at its start or hidden in trash; only then may fog spread.
    /// </summary>
    private bool _levelHasFog;
    private bool _fogDestroyedThisTurn;

    [Serializable]
    public class FogSaveData
    {
        public bool levelHasFog;
        public bool fogDestroyedThisTurn;
    }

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
        _levelHasFog = false;
        _fogDestroyedThisTurn = false;
        _field.actorManager.Add(this);
    }

    /// <summary>
    /// Called once the board is built: fog on the board or in a trash drop makes this a fog level.
    /// </summary>
    public void RegisterFogExistence()
    {
        _levelHasFog = _fogs.Count > 0;
        foreach (CellData cell in _field.cells)
        {
            if (cell.hasTrash && ((TrashCED)cell.GetElementData(typeof(TrashCED))).HasDrop(CellElementLibrary.ID_FOG, false))
            {
                _levelHasFog = true;
            }
        }
    }

    public void Register(FogCED fog)
    {
        _fogs.Add(fog);
    }

    public void Unregister(FogCED fog)
    {
        _fogs.Remove(fog);
    }

    public void OnFogDestroyed(FogCED fog)
    {
        _fogDestroyedThisTurn = true;
    }

    /// <summary>
    /// Played after the user's swap, once the board has settled.
    /// </summary>
    public void Play()
    {
        if (!_levelHasFog || _fogDestroyedThisTurn || _fogs.Count == 0)
        {
            return;
        }

        List<CellData> targets = new List<CellData>();
        foreach (FogCED fog in _fogs)
        {
            foreach (CellData cell in fog.ParentCell.GetCrossNeighbor())
            {
                if (CanSpreadTo(cell) && !targets.Contains(cell))
                {
                    targets.Add(cell);
                }
            }
        }

        if (targets.Count > 0)
        {
            _field.SpawnCellElement(targets.GetRandomElement(), new CEDParamStruct { id = CellElementLibrary.ID_FOG });
        }
    }

    /// <summary>
    /// Fog covers a plain brick lying free in its cell.
    /// </summary>
    private bool CanSpreadTo(CellData cell)
    {
        return cell.isEnabled && !cell.isEmpty && !cell.hasFog && !cell.blocksBricks && !cell.coversBricks
            && !cell.hasGenerator && cell.fixedBrick != null && cell.fixedBrick.State is SimpleBrickState;
    }

    /// <summary>
    /// A new turn: fog destroyed in it stops the spreading again.
    /// </summary>
    public void OnEndTurnAfterSwap()
    {
        _fogDestroyedThisTurn = false;
    }

    public void Clear()
    {
        _fogs.Clear();
        _levelHasFog = false;
        _fogDestroyedThisTurn = false;
        if (_manager != null)
        {
            _manager.Remove(this);
            _manager = null;
        }
    }

    public FogSaveData SaveToObject()
    {
        return new FogSaveData
        {
            levelHasFog = _levelHasFog,
            fogDestroyedThisTurn = _fogDestroyedThisTurn
        };
    }

    public void LoadFromObject(FogSaveData data)
    {
        _levelHasFog = data.levelHasFog;
        _fogDestroyedThisTurn = data.fogDestroyedThisTurn;
    }
}
