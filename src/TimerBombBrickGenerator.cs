using System.Collections.Generic;

/// <summary>
/// Limits for timer bombs (brick id 3) dropped in by generator cells, and the bomb restriction: a
/// bomb whose turns have run out blows the level (restriction BOMB). Defusing a bomb counts for the
/// timer-bomb goal.
/// </summary>
public class TimerBombBrickGenerator : BaseGenerator
{
    private FieldData _field;
    private bool _hasReadyToBlowBomb;

    public void Init(FieldData field)
    {
        _field = field;
    }

    public void Load()
    {
        LoadParams(_field.level.LibItem.GetSpecialGeneratorById(SpecialGeneratorLibrary.ID_TIME_BOMB));
        _hasReadyToBlowBomb = false;
    }

    /// <summary>
    /// A bomb on the board has no turns left.
    /// </summary>
    public bool HasReadyToBlowBomb
    {
        get { return _hasReadyToBlowBomb; }
    }

    /// <summary>
    /// A brick has left the board; a timer bomb leaving it is defused.
    /// </summary>
    public void Trigger(BrickData brick)
    {
        if (!(brick.State is TimerBombBrickState))
        {
            return;
        }

        if (currentAliveCount > 0)
        {
            currentAliveCount--;
        }
        _field.level.conditionManager.CountByType(ConditionDataType.TIMER_BOMB);
        RefreshBombState(brick);
    }

    /// <summary>
    /// Called when every timer bomb has played its turn. A bomb at zero then blows the level,
    /// unless the bombs were only given more turns (afterBoost), which just refreshes the state.
    /// </summary>
    public void OnTimerBombUpdateComplete(bool afterBoost)
    {
        BrickData readyBomb = RefreshBombState(null);
        if (readyBomb == null || afterBoost)
        {
            return;
        }

        if (_field.listener != null)
        {
            _field.listener.OnTimeBombBoom(readyBomb);
        }
        _field.level.SetFailedRestrictionType(RestrictionType.BOMB);
    }

    /// <summary>
    /// Returns the first bomb with no turns left, or null. The brick being removed is still in
    /// the list while the managers hear of it, so it is passed to be skipped.
    /// </summary>
    private BrickData RefreshBombState(BrickData leaving)
    {
        BrickData readyBomb = null;
        for (LinkedListNode<BrickData> node = _field.brickList.First; node != null; node = node.Next)
        {
            TimerBombBrickState bomb = node.Value.State as TimerBombBrickState;
            if (bomb != null && bomb.count <= 0 && node.Value != leaving)
            {
                readyBomb = node.Value;
                break;
            }
        }

        bool hasReady = readyBomb != null;
        if (hasReady != _hasReadyToBlowBomb)
        {
            _hasReadyToBlowBomb = hasReady;
            if (_field.effectsManager.listener != null)
            {
                _field.effectsManager.listener.OnBombStateChange(hasReady);
            }
        }
        return readyBomb;
    }

    public void Clear()
    {
        totalGenerated = 0;
        currentAliveCount = 0;
        _hasReadyToBlowBomb = false;
    }

    public override void LoadFromObject(GeneratorSaveData data)
    {
        base.LoadFromObject(data);
        RefreshBombState(null);
    }
}
