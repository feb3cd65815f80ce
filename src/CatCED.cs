/// <summary>
/// A cat sitting over the 3x3 block whose top-left corner is its cell. Fish bricks that leave the
/// board go to the nearest cat (CatManager), and the cat goal counts them.
/// </summary>
public class CatCED : BaseCellElementData
{
    private const int SIZE = 3;

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);

        for (int i = 0; i < SIZE * SIZE; i++)
        {
            CellData cell = _field.GetCell(_parentCell.row + i / SIZE, _parentCell.col + i % SIZE);
            _field.SpawnCellElement(cell, new CEDParamStruct { id = CellElements.CAT_CONSUMPTION });
        }

        // The bodies change how bricks pass these cells.
        _field.fallManager.UpdateCellsFallLinks();
    }

    public override CEDParamStruct SaveToObject()
    {
        return new CEDParamStruct { id = _libItem.id };
    }
}
