/// <summary>
/// One cell of a hamster road. Roads are chained per RoadId in Order (FieldData links nextRoad and
/// prevRoad after loading), and the caterpillar brick walks along the chain.
/// </summary>
public class CaterpillarRoadCED : BaseCellElementData
{
    public CaterpillarRoadCED nextRoad;
    public CaterpillarRoadCED prevRoad;

    private int _order;
    private int _roadId;

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        _order = param.Order;
        _roadId = param.RoadId;
        _parentCell.hasCaterpillarRoad = true;
    }

    /// <summary>
    /// Place on the road, 0 for its first cell.
    /// </summary>
    public int Order
    {
        get { return _order; }
    }

    public int RoadId
    {
        get { return _roadId; }
    }

    public override void OnRemovedFromCell()
    {
        _parentCell.hasCaterpillarRoad = false;
    }

    public override CEDParamStruct SaveToObject()
    {
        return new CEDParamStruct { id = _libItem.id, Order = _order, RoadId = _roadId };
    }
}
