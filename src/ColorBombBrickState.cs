/// <summary>
/// Colour bomb: hit by a special brick or a boost it takes out every brick of one colour (the
/// hitting colour, otherwise one of the level's colours). The effect blows the bomb at its end;
/// until then the bomb is hit-locked.
/// </summary>
public class ColorBombBrickState : BaseBrickState
{
    public override void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (!IsDestroyingHit(hitType))
        {
            return;
        }

        ColorLibItem color = hitColor != null ? hitColor : _brick.field.level.GetRandomColor();
        _brick.AddHitLock();
        _brick.field.effectsManager.ColorBomb(color, BrickCell);
    }
}
