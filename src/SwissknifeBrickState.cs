/// <summary>
/// Swiss knife (start boost brick 15): swapped with a simple brick it cuts every brick of that
/// colour (ComboManager); hit by a special brick or boost it blows and cuts one of the level's
/// colours.
/// </summary>
public class SwissknifeBrickState : BaseBrickState
{
    public override void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (!IsDestroyingHit(hitType))
        {
            return;
        }

        CellData cell = BrickCell;
        FieldData field = _brick.field;
        ColorLibItem color = hitColor != null ? hitColor : field.level.GetRandomColor();
        Blow();
        field.effectsManager.Swissknife(color, cell, null);
    }
}
