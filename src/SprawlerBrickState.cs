/// <summary>
/// Sprawler brick (14): a coloured brick that, when blown, sows a sprawler on its cell, or makes
/// the sprawler already there grow.
/// </summary>
public class SprawlerBrickState : BaseBrickState
{
    public override void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (!IsDestroyingHit(hitType))
        {
            return;
        }

        CellData cell = BrickCell;
        FieldData field = _brick.field;
        Blow();

        SprawlerCED sprawler = cell.GetElementData(typeof(SprawlerCED)) as SprawlerCED;
        if (sprawler != null)
        {
            sprawler.LevelUp(1);
        }
        else
        {
            field.SpawnCellElement(cell, new CEDParamStruct
            {
                id = CellElementLibrary.ID_SPRAWLER,
                level = 1
            });
        }
    }
}
