/// <summary>
/// Listener of the level's boost state (LevelData.boostListener): told when the freeze-time boost
/// starts or ends (LevelData.frozenTimeLeft).
/// </summary>
public interface IBoostListener
{
    void OnFrozenStatusChanged();
}
