/// <summary>
/// Boomerang (start boost brick 9): like the pie it fires on the pre-swap towards the other cell,
/// or in a random direction when hit; the effect consumes the brick.
/// </summary>
public class BoomerangBrickState : BaseBrickState
{
    public override void Load(BrickData brick, BrickParams param)
    {
        base.Load(brick, param);
        brick.reactsToPreswap = true;
    }

    public override void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (!IsDestroyingHit(hitType))
        {
            return;
        }

        int dCol;
        int dRow;
        PieBrickState.PickDirection(out dCol, out dRow);
        _brick.field.effectsManager.Boomerang(BrickCell, dCol, dRow);
    }
}
