/// <summary>
/// An actor that spawns locust bricks on its own cell over two turns. A Play with nothing pending
/// asks the locust manager whether a locust may be made; if so, it marks one pending and picks a
/// random level color. A later Play spawns that locust once the cell allows it. The pending flag
/// and the color are saved and restored, so a pending locust survives a reload.
/// </summary>
public class LocustGeneratorCED : BaseCellElementData, IActor
{
    private LocustManager _locustManager;
    private ActorManager _actorManager;
    private bool _willGenerateNextTurn;

    public LocustGeneratorCED()
    {
      
    }

    public ColorLibItem CurrentColor { get; private set; }    
    
    #region IActor implementation

    public ActorManager Manager
    {
        get { return _actorManager; }
        set { _actorManager = value; }
    }

    #endregion IActor implementation

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        _locustManager = _field.locustManager;
        // Load runs on the shared locust manager each time a generator initialises.
        _locustManager.Load();
        _field.actorManager.Add(this);
        _willGenerateNextTurn = param.willGen;
        if (_willGenerateNextTurn)
        {
            // The color is only restored when a locust is pending; otherwise it stays null until
            // SetColor picks one.
            CurrentColor = ColorLibrary.Instance.GetItem(param.color);
        }
    }
    
    #region IActor implementation
    
    public void Play()
    {
        if (_willGenerateNextTurn)
        {
            // If the cell isn't ready, the locust stays pending and is retried on every later
            // Play.
            if (CanGenerate())
            {
                Generate();
                _willGenerateNextTurn = false;

                if (listener != null)
                {
                    listener.OnElementSpecificDataChanged();
                }
            }
        }
        else if (_locustManager.CanGenerate())
        {
            _willGenerateNextTurn = true;
            _locustManager.OnPregeneratedLocust();
            SetColor();

            if (listener != null)
            {
                listener.OnElementSpecificDataChanged();
            }
        }
    }

    #endregion IActor implementation

    private void SetColor()
    {
        CurrentColor = _field.level.GetRandomColor();
    }
    
    private void Generate()
    {
        // The cell is fall-locked while its brick is replaced, and it is unlocked before matching
        // runs over the whole field.
        _field.fallManager.AddCellFallLock(_parentCell);
        
        _field.SimpleRemoveBrick(_parentCell.fixedBrick);

        var locust = _field.SpawnBrick(_parentCell, new BrickParams
        {
            id = 2,
            color = CurrentColor.id,
            skipTurn = true
        });

        _locustManager.OnGeneratedLocust();
        var locustState = (LocustBrickState)locust.State;
        if (locustState.locustListener != null)
        {
            locustState.locustListener.OnClimb();
        }
        
        _field.fallManager.RemoveCellFallLock(_parentCell);
        _field.matchManager.MatchEverything();
    }

    private bool CanGenerate()
    {
        // && binds tighter than ||, so the cell must allow swaps and either be empty or hold a
        // swappable, unmarked brick whose state is none of the listed kinds.
        return _parentCell.AllowsSwap &&
               (_parentCell.fixedBrick == null ||
               !(_parentCell.fixedBrick.State is LocustBrickState) &&
               !(_parentCell.fixedBrick.State is RuneBrickState) &&
               !(_parentCell.fixedBrick.State is BoomerangBrickState) &&
               !(_parentCell.fixedBrick.State is PieBrickState) &&
               !(_parentCell.fixedBrick.State is SwissknifeBrickState) &&
               !(_parentCell.fixedBrick.State is ColorBombBrickState) &&
               !(_parentCell.fixedBrick.State is FishBrickState) &&
               !(_parentCell.fixedBrick.State is SprawlerBrickState) &&
                !_parentCell.fixedBrick.hasMark && _parentCell.fixedBrick.AllowsSwap);
    }

    public override void Clear()
    {
        // _actorManager is only set through Manager, so it must be assigned before Clear runs.
        _actorManager.Remove(this);
    }
    
    public bool WillGenerateNextTurn
    {
        get { return _willGenerateNextTurn; }
    }
    
    public override CEDParamStruct SaveToObject()
    {
        // Color id 0 is written when no color was ever chosen.
        var result = new CEDParamStruct
        {
            id = _libItem.id,
            willGen = _willGenerateNextTurn,
            color = CurrentColor != null ? CurrentColor.id : 0
        };
        return result;
    }
}   
