/// <summary>
/// Tags a portal element as an entrance or an exit from the cell's portal links. A bottom portal
/// makes it an entrance; otherwise a top portal makes it an exit. With neither link, both flags
/// stay false.
/// </summary>
public sealed class PortalCED : BaseCellElementData
{
    public bool isPortalIn;
    public bool isPortalOut;
    
    public PortalCED()
    {
      
    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);

        if (parentCell.bottomPortal != null)
        {
            isPortalIn = true;
        }
        else if (parentCell.topPortal != null)
        {
            isPortalOut = true;
        }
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
