/// <summary>
/// Star put on a brick by the StarManager (element id 4). Blowing its brick collects it for the
/// element's points. With a lifetime from the star generator's count, it fades after that many
/// turns. Either way the StarManager is told, so another star may come.
/// </summary>
public class StarBrickElement : IBrickElement, IActor
{
    private BrickData _brick;
    private FieldData _field;
    private ActorManager _manager;
    /// <summary>
    /// Turns left before the star fades; 0 means it stays until its brick goes.
    /// </summary>
    private int _turnsLeft;
    /// <summary>
    /// A star put on during the turn's actors sits out that turn.
    /// </summary>
    private bool _skipNextTurn;
    private bool _isGone;

    public int Id
    {
        get { return CellElementLibrary.ID_STAR; }
    }

    public ActorManager Manager
    {
        get { return _manager; }
        set { _manager = value; }
    }

    public void Init(BrickData brick, FieldData field, BrickParams source)
    {
        _brick = brick;
        _field = field;
        _turnsLeft = source.element != null ? source.element.lifeTime : field.starManager.count;
        _skipNextTurn = source.element == null;
        _field.actorManager.Add(this);
    }

    /// <summary>
    /// Played once per turn after the user's swap.
    /// </summary>
    public void Play()
    {
        if (_skipNextTurn)
        {
            _skipNextTurn = false;
            return;
        }
        if (_turnsLeft <= 0 || _isGone)
        {
            return;
        }

        _turnsLeft--;
        if (_turnsLeft == 0)
        {
            _brick.RemoveBrickElement();
        }
    }

    public void OnBlow()
    {
        CellElementLibItem libItem = CellElementLibrary.Instance.GetItem(Id);
        if (libItem != null)
        {
            _field.level.ChangeScore(libItem.points);
        }
    }

    public void Clear()
    {
        if (_isGone)
        {
            return;
        }

        _isGone = true;
        _field.starManager.OnStarBlown();
        if (_manager != null)
        {
            _manager.Remove(this);
            _manager = null;
        }
        _brick = null;
    }

    public BrickElementSaveData SaveToObject()
    {
        return new BrickElementSaveData
        {
            id = Id,
            lifeTime = _turnsLeft
        };
    }
}
