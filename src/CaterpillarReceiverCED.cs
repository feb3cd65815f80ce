/// <summary>
/// The end of a hamster road: a caterpillar that reaches this cell leaves the board.
/// </summary>
public class CaterpillarReceiverCED : BaseCellElementData
{
    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        _parentCell.hasCaterpillarReceiver = true;
    }

    public override void OnRemovedFromCell()
    {
        _parentCell.hasCaterpillarReceiver = false;
    }

    public override CEDParamStruct SaveToObject()
    {
        return new CEDParamStruct { id = _libItem.id };
    }
}
