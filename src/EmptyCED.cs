/*
 * Marks its cell as empty on Init; no override here clears isEmpty again.
 */
using UnityEngine;

public sealed class EmptyCED : BaseCellElementData
{
    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        _parentCell.isEmpty = true;
    }

    public override CEDParamStruct SaveToObject()
    {
        return new CEDParamStruct { id = _libItem.id };
    }
}
