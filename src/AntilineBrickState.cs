/// <summary>
/// Antiline (11): junk that line hits, bombs and boosts cannot break; only a match next to it
/// does (MOVE hit).
/// </summary>
public class AntilineBrickState : BaseBrickState
{
    public override void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (hitType == HitType.MOVE)
        {
            Blow();
        }
        else if (IsDestroyingHit(hitType) && _brick.listener != null)
        {
            _brick.listener.OnBrickHit();
        }
    }
}
