/*
 * Answers the level logic's decision requests, asking the player only in two cases. A failed
 * restriction of certain types, or a double-clicked cell with a buff, pauses MainLogic and shows a
 * boost alert through LevelScreen until it answers. Boost use checks and confirmations are
 * approved at once and synchronously, and the cancel-boost hooks store nothing.
 */
using UnityEngine;
using System;

public class UserDecisionLogic : IDecisionLogic
{
    private MainLogic _mainLogic;

    public UserDecisionLogic(MainLogic mainLogic)
    {
        _mainLogic = mainLogic;
    }

    public void OnRestrictionFailed()
    {
        Action OnFailConfirmed = () =>
        {
            _mainLogic.Resume();
            _mainLogic.Level.AbortPlaying();
            _mainLogic.isFinished = true;
            _mainLogic.isSuccess = false;
        };
        
        // On acceptance the failed restrictions are reverted with the alert's turn value; on
        // refusal the level ends as failed.
        Action<bool, int> OnDone = (success, additionalTurnsCount) =>
        {
            if (success)
            {
                _mainLogic.RevertFailedRestrictions(additionalTurnsCount);
            }
            else
            {
                OnFailConfirmed();
            }

            _mainLogic.Resume();
        };

        switch (_mainLogic.Level.FailedRestrictionType)
        {
            // Types 2, 3 and 4 offer the extra-turns boost; 0, 1 and any other value go straight
            // to failure.
            case 0:
                break;
            case 2: 
            case 3:
            case 4:
            {
                _mainLogic.Pause();

                var boost = BoostLibrary.Instance.GetItem(BoostLibrary.ID_EXTRA_TURNS);

                Action<bool> callback = success =>
                {
                    // A missing boost item still calls back, passing 0 extra turns.
                    int boostValue = boost != null ? boost.properties[0].value : 0;
                    OnDone(success, boostValue);
                };
                
                LevelScreen.Instance.ShowBoostAlert(boost, callback);
                
                return;
            }  
            case 1:
                break;
        }
        OnFailConfirmed();
    }

    public void ConfirmUseBoost(BoostLibItem boost, Action<bool> callback)
    {
        // Answers synchronously, so BoostLogic's no-click boosts run within their prepare step.
        callback(true);
    }

    public void SetBoostUsedCallback(Action<BoostLibItem> callback)
    {
        LevelScreen.Instance.OnBoostUsedCallback = callback;
    }

    public void SetCancelBoostCallback(Action<bool> callback)
    {
    }

    public void ClearCancelBoostCallback()
    {
    }

    public void OnAdditionalTurnClick()
    {
    }

    public void OnAdditionalTimeClick(Action callback = null)
    {
    }

    public void OnStrategyCheckFailed()
    {
    }

    public void CheckCanUseBoost(BoostLibItem boost, Action<bool> callback)
    {
        Action<bool> checkMoney = isEnoughMoney =>
        {
            callback(isEnoughMoney);
        };

        bool isSimulated = true;
        // isSimulated is always true here, so the callback always receives true before this method
        // returns.
        if (isSimulated)
            checkMoney(true);
    }

    public void OnCellDoubleCLick(CellData cell)
    {
        BoostLibItem boost = _mainLogic.Level.boostManager.TryShowCellBuff(cell);
        if (boost == null)
            return;

        _mainLogic.Pause();

        var inputLogic = _mainLogic.UserInputLogic as UserInputLogic;
        if (inputLogic != null)
        {
            inputLogic.ClearBrickHighlight();
        }

        LevelScreen.Instance.ShowBoostAlert(boost, (success) =>
        {
            _mainLogic.Resume();

            if (success)
            {
                // The brick is flagged super only for the duration of ProcessSuperBoost and reset
                // afterwards.
                if (cell.fixedBrick != null)
                    cell.fixedBrick.IsSuper = true;
                _mainLogic.Level.boostManager.ProcessSuperBoost(cell);
                if (cell.fixedBrick != null)
                    cell.fixedBrick.IsSuper = false;
            }

            // The super boost state is left in place only when the super color bomb is accepted;
            // every other outcome clears it.
            if (boost.id == BoostLibrary.ID_SUPER_COLOR_BOMB_HIT && success)
                return;
            _mainLogic.Level.boostManager.ClearSuperBoost(null);
        });
    }
}
