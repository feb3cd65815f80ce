using System;

/// <summary>
/// Decisions the player takes during a level: continue after a failed restriction, confirm and
/// pay for boosts, super buffs on a double tap.
/// </summary>
public interface IDecisionLogic
{
    void OnRestrictionFailed();

    void ConfirmUseBoost(BoostLibItem boost, Action<bool> callback);

    void CheckCanUseBoost(BoostLibItem boost, Action<bool> callback);

    void SetBoostUsedCallback(Action<BoostLibItem> callback);

    void SetCancelBoostCallback(Action<bool> callback);

    void ClearCancelBoostCallback();

    void OnCellDoubleCLick(CellData cell);
}
