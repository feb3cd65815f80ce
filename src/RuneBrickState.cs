/// <summary>
/// Rune (paint drop, brick 7): it cannot be destroyed and has to be brought down to a rune
/// receiver, where it is collected (blown) once the board lets it.
/// </summary>
public class RuneBrickState : BaseBrickState
{
    public override void OnCellChanged()
    {
        CellData cell = _brick.FixedCell;
        if (cell == null || !cell.hasRuneReceiver)
        {
            return;
        }

        BrickData rune = _brick;
        FieldData field = _brick.field;
        field.delayedEffectManager.Add(new DelayedEffect(param =>
        {
            // It may have been swapped away from the receiver in the meantime.
            if (rune.FixedCell == cell && cell.fixedBrick == rune)
            {
                field.SimpleBlowBrick(rune);
            }
        }));
    }

    /// <summary>
    /// Hits never destroy a rune.
    /// </summary>
    public override void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (_brick.listener != null && IsDestroyingHit(hitType))
        {
            _brick.listener.OnBrickHit();
        }
    }
}
