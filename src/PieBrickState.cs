/// <summary>
/// Pie (start boost brick 8): swapped, it fires towards the other cell before the swap (ComboManager
/// pre-swap); hit by a special brick or boost it fires in a random direction. The effect consumes
/// the brick.
/// </summary>
public class PieBrickState : BaseBrickState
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
        PickDirection(out dCol, out dRow);
        _brick.field.effectsManager.Pie(BrickCell, dCol, dRow);
    }

    /// <summary>
    /// One of the four directions at random.
    /// </summary>
    public static void PickDirection(out int dCol, out int dRow)
    {
        int direction = UnityEngine.Random.Range(0, 4);
        dCol = direction == 0 ? 1 : direction == 1 ? -1 : 0;
        dRow = direction == 2 ? 1 : direction == 3 ? -1 : 0;
    }
}
