/// <summary>
/// Marks its cell as a rune receiver while attached, clears the flag on removal and saves only its
/// library id.
/// </summary>
public class RuneReceiverCED : BaseCellElementData
{
    public RuneReceiverCED()
    {
        
    }

    public override void OnRemovedFromCell()
    {
        _parentCell.hasRuneReceiver = false;
    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        
        _parentCell.hasRuneReceiver = true;
    }
    
    public override CEDParamStruct SaveToObject()
    {
        var result = new CEDParamStruct
        {
            id = _libItem.id
        };
        return result;
    }
}
