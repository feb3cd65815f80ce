/// <summary>
/// Garbage (10): junk dropped by the garbage generator. A match next to it or a special brick or
/// boost takes one level off; the last level blows it.
/// </summary>
public class GarbageBrickState : BaseBrickState
{
    private int _level;

    public override void Load(BrickData brick, BrickParams param)
    {
        base.Load(brick, param);
        int level = param == null ? 1 : param.state != null ? param.state.level : param.level;
        _level = System.Math.Max(1, level);
    }

    public override void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (hitType != HitType.MOVE && !IsDestroyingHit(hitType))
        {
            return;
        }

        _level--;
        if (_level > 0)
        {
            if (_brick.listener != null)
            {
                _brick.listener.OnBrickHit();
            }
            return;
        }

        Blow();
    }

    public override BrickStateSaveData SaveToObject()
    {
        BrickStateSaveData data = base.SaveToObject();
        data.level = _level;
        return data;
    }
}
