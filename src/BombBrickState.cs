/// <summary>
/// Bomb brick: when hit it blows and hits the square of blowRadius around it (the super bomb buff
/// raises the radius to 2).
/// </summary>
public class BombBrickState : BaseBrickState
{
    public int blowRadius = 1;

    public override void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (!IsDestroyingHit(hitType))
        {
            return;
        }

        CellData cell = BrickCell;
        FieldData field = _brick.field;
        Blow();
        field.effectsManager.BombHit(cell, blowRadius);
    }
}
