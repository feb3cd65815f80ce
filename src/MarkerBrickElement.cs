/// <summary>
/// Marker on a brick (element id 3). Blowing its brick scores it and counts one for the mark goal,
/// whose target is the number of markers on the level map.
/// </summary>
public class MarkerBrickElement : IBrickElement
{
    public IBrickElementListener listener;

    private BrickData _brick;
    private FieldData _field;

    public int Id
    {
        get { return CellElementLibrary.ID_MARKER; }
    }

    public void Init(BrickData brick, FieldData field, BrickParams source)
    {
        _brick = brick;
        _field = field;
    }

    public void OnBlow()
    {
        if (listener != null)
        {
            listener.OnDestroyed();
        }

        CellElementLibItem libItem = CellElementLibrary.Instance.GetItem(Id);
        if (libItem != null)
        {
            _field.level.ChangeScore(libItem.points);
        }
        _field.level.conditionManager.CountByType(ConditionDataType.MARK);
    }

    public void Clear()
    {
        _brick = null;
    }

    public BrickElementSaveData SaveToObject()
    {
        return new BrickElementSaveData
        {
            id = Id
        };
    }
}
