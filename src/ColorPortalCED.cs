/*
 * Marks its cell as a colour portal, reads its colour on Init and writes it back in SaveToObject.
 */
using UnityEngine;

public class ColorPortalCED : BaseCellElementData
{
    public ColorLibItem color;
    public bool isPortalIn;
    public bool isPortalOut;

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        parentCell.isColorPortal = true;
        color = ColorLibrary.Instance.GetItem(param.color);

        // A cell with bottomPortal makes this an entry and any other an exit, so the cell's
        // portals must be set before Init.
        if (parentCell.bottomPortal != null)
        {
            isPortalIn = true;
        }
        else
        {
            isPortalOut = true;
        }
    }
    
    public override CEDParamStruct SaveToObject()
    {
        // A missing colour is saved as 0.
        return new CEDParamStruct { id = _libItem.id, color = color != null ? color.id : 0 };
    }
}
