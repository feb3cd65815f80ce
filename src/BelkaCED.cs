using System;

/// <summary>
/// A squirrel sitting over the 3x3 block whose top-left corner is its cell. The first one on the
/// board is the field's belka manager: a nut freed from a shell leaf flies to its middle, and the
/// belka goal counts it when it lands.
/// </summary>
public class BelkaCED : BaseCellElementData
{
    private const int SIZE = 3;
    private const int NUT_FLY_DELAY = 200;
    private const int NUT_FLY_TIME_PER_CELL = 60;

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);

        for (int i = 0; i < SIZE * SIZE; i++)
        {
            CellData cell = _field.GetCell(_parentCell.row + i / SIZE, _parentCell.col + i % SIZE);
            _field.SpawnCellElement(cell, new CEDParamStruct { id = CellElements.BELKA_CONSUMPTION });
        }

        _field.fallManager.UpdateCellsFallLinks();

        if (_field.belkaManager == null)
        {
            _field.belkaManager = this;
        }
    }

    /// <summary>
    /// A nut leaves fromCell for the belka's middle cell. The flight takes 200 ms plus 60 ms per
    /// cell of distance, e.g. 3 rows and 4 columns away give 500 ms, and the goal counts it then.
    /// </summary>
    public void Feed(CellData fromCell)
    {
        CellData middleBody = _field.GetCell(_parentCell.row + SIZE / 2, _parentCell.col + SIZE / 2);
        double distance = Math.Sqrt((middleBody.row - fromCell.row) * (middleBody.row - fromCell.row) +
                                    (middleBody.col - fromCell.col) * (middleBody.col - fromCell.col));
        int conditionTime = NUT_FLY_DELAY + (int) (distance * NUT_FLY_TIME_PER_CELL);

        if (_field.listener != null)
        {
            _field.listener.OnFeedBelka(fromCell, middleBody, conditionTime);
        }

        FieldData field = _field;
        _field.level.timeLineManager.Add(conditionTime, p =>
        {
            field.level.conditionManager.CountByType(ConditionDataType.BELKA);
        });
    }

    public override CEDParamStruct SaveToObject()
    {
        return new CEDParamStruct { id = _libItem.id };
    }
}
