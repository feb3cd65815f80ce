using System;
using System.Collections.Generic;
using DefaultNamespace.Gameplay.Luck;
using UnityEngine;

/// <summary>
/// One level being played: the board and its managers, the restriction (turns or time), score,
/// goals, boosts and the end of the level. When the board has settled after a move, the turn is
/// ended; once the main goals are met the turns left become line bricks and every special brick
/// is blown (the final effect) before the level is won. A restriction running out fails the
/// level with its type, which the decision logic may revert with a boost (ContinuePlayWithBoost).
/// </summary>
public class LevelData
{
    /// <summary>
    /// Passes of the final effect at most, so a special brick that cannot be blown does not hold
    /// the level forever.
    /// </summary>
    private const int MAX_FINAL_EFFECT_PASSES = 100;

    public FieldData field;
    public TimeLineManager timeLineManager;
    public EndTurnManager endTurnManager;
    public RulesManager rulesManager;
    public BoostManager boostManager;
    public ConditionDataManager conditionManager;
    public LuckManager luckManager;

    public Dictionary<int, int> brickBlows;
    public int turnsPassed;
    public int matchesDoneOnTurn;
    /// <summary>
    /// Time left of the freeze-time boost, in ms; the clock of a time level stands still meanwhile.
    /// </summary>
    public int frozenTimeLeft;
    public IBoostListener boostListener;
    public int leftTurnBeforeEffects;
    /// <summary>
    /// Special bricks blown by the final effect; each is a coin of the reward.
    /// </summary>
    public int fxBrickCount;

    public bool isTimeRestricted;
    public bool isActive;
    public bool isFinished;
    public bool isConditionsComplete;
    public bool isMainConditionsComplete;
    public bool isFinalEffectDone;

    public event Action restrictionCountChangeHandler;

    private LevelLibItem _libItem;
    private List<BoostLibItem> _startBoosts = new List<BoostLibItem>();
    private BoostLibItem _activeBoost;
    private readonly List<int> _failedRestrictions = new List<int>();
    private int _failedRestrictionType = -1;
    private int _leftTurnCount;
    /// <summary>
    /// Time left of a time level, in ms.
    /// </summary>
    private int _leftTime;
    private int _score;
    private int _blockEventCount;
    private int _finalEffectPasses;
    private bool _isWinPending;

    public void Init()
    {
        field = new FieldData();
        timeLineManager = new TimeLineManager();
        endTurnManager = new EndTurnManager();
        rulesManager = new RulesManager();
        boostManager = new BoostManager(this);
        conditionManager = new ConditionDataManager(this);
        luckManager = new LuckManager();
        brickBlows = new Dictionary<int, int>();

        field.Init(this);
        endTurnManager.Init(this);
        rulesManager.Init(this);
        luckManager.Init(this);
        field.onBlowBrick += OnFieldBrickBlow;
    }

    /// <summary>
    /// Takes the level and its goals, so the start window and the logs can show them before the
    /// board is built.
    /// </summary>
    public void Preload(LevelLibItem libItem)
    {
        _libItem = libItem;
        isTimeRestricted = libItem.IsTimeRestricted;
        conditionManager.SetConditions(libItem);
        conditionManager.Load();
    }

    /// <summary>
    /// Builds the board of the preloaded level and sets the restriction, with the start boosts
    /// that add turns or time.
    /// </summary>
    public void Load()
    {
        turnsPassed = 0;
        matchesDoneOnTurn = 0;
        frozenTimeLeft = 0;
        leftTurnBeforeEffects = 0;
        fxBrickCount = 0;
        brickBlows = new Dictionary<int, int>();
        isActive = false;
        isFinished = false;
        isConditionsComplete = false;
        isMainConditionsComplete = false;
        isFinalEffectDone = false;
        IsProlongedByBoost = false;
        RewindEnqueued = false;
        _activeBoost = null;
        _failedRestrictions.Clear();
        _failedRestrictionType = -1;
        _score = 0;
        _blockEventCount = 0;
        _finalEffectPasses = 0;
        _isWinPending = false;

        _leftTurnCount = isTimeRestricted ? 0 : _libItem.RestrictionCount;
        _leftTime = isTimeRestricted ? _libItem.RestrictionCount * 1000 : 0;
        foreach (BoostLibItem boost in StartBoostList)
        {
            if (boost.id == BoostLibrary.ID_ADDITIONAL_TURNS_AT_START && !isTimeRestricted)
            {
                _leftTurnCount += boost.GetCount();
            }
            else if (boost.id == BoostLibrary.ID_ADDITIONAL_TIME_AT_START && isTimeRestricted)
            {
                _leftTime += boost.GetCount() * 1000;
            }
        }

        rulesManager.Load();
        luckManager.Load();
        endTurnManager.Load();
        timeLineManager.Load();
        conditionManager.SetCurrentScore(0);
        field.Load();
        NotifyRestrictionCountChange();
    }

    public void Clear()
    {
        field.Clear();
        timeLineManager.Clear();
        rulesManager.Clear();
        conditionManager.Clear();
        isActive = false;
        _activeBoost = null;
        _blockEventCount = 0;
    }

    public void StartPlaying()
    {
        isActive = true;
        field.Start();
    }

    public void AbortPlaying()
    {
        isActive = false;
    }

    public void PausePlaying()
    {
        isActive = false;
    }

    public void ResumePlaying()
    {
        if (!isFinished)
        {
            isActive = true;
        }
    }

    public LevelLibItem LibItem
    {
        get { return _libItem; }
    }

    public List<BaseConditionData> ConditionList
    {
        get { return conditionManager.ConditionList; }
    }

    /// <summary>
    /// The start boosts the player took into this level.
    /// </summary>
    public List<BoostLibItem> StartBoostList
    {
        get { return _startBoosts; }
    }

    public void SetStartBoost(List<BoostLibItem> boosts)
    {
        _startBoosts = boosts != null ? new List<BoostLibItem>(boosts) : new List<BoostLibItem>();
    }

    public BoostLibItem ActiveBoost
    {
        get { return _activeBoost; }
    }

    public void SetActiveBoost(BoostLibItem boost)
    {
        _activeBoost = boost;
    }

    public void ClearActiveBoost()
    {
        _activeBoost = null;
    }

    /// <summary>
    /// Set by the rewind boost; the input logic rewinds the board on its next update.
    /// </summary>
    public bool RewindEnqueued { get; set; }

    /// <summary>
    /// Turns left, or on a time level the seconds left.
    /// </summary>
    public int LeftTurnCount
    {
        get { return isTimeRestricted ? (_leftTime + 999) / 1000 : _leftTurnCount; }
    }

    public int FailedRestrictionType
    {
        get { return _failedRestrictionType; }
    }

    public IEnumerable<int> failedRestrictions
    {
        get { return _failedRestrictions; }
    }

    /// <summary>
    /// The level got more turns or time from a boost during play.
    /// </summary>
    public bool IsProlongedByBoost { get; private set; }

    /// <summary>
    /// The goals are met and the final effect is still running.
    /// </summary>
    public bool ConditionsCompleteLevelUnfinished
    {
        get { return isMainConditionsComplete && !isFinished; }
    }

    /// <summary>
    /// For a level won without help: 1 plus the share of the restriction left when the goals were
    /// met.
    /// </summary>
    public float CompletionScore
    {
        get
        {
            int total = _libItem.RestrictionCount;
            return total > 0 ? 1f + Mathf.Min(1f, (float)leftTurnBeforeEffects / total) : 1f;
        }
    }

    /// <summary>
    /// Fails the level on a restriction (RestrictionType, or FailType.EmptyMoves); a negative type
    /// clears the failures.
    /// </summary>
    public void SetFailedRestrictionType(int type)
    {
        if (type < 0)
        {
            _failedRestrictions.Clear();
            _failedRestrictionType = -1;
            return;
        }

        if (!_failedRestrictions.Contains(type))
        {
            _failedRestrictions.Add(type);
        }
        _failedRestrictionType = type;
        isFinished = true;
    }

    public void ChangeScore(int points)
    {
        _score += points;
        conditionManager.SetCurrentScore(_score);
    }

    /// <summary>
    /// One of the level's colours at random, other than banned when there is another.
    /// </summary>
    public ColorLibItem GetRandomColor(ColorLibItem banned = null)
    {
        List<ColorLibItem> colors = new List<ColorLibItem>();
        foreach (ColorLibItem color in _libItem.Colors)
        {
            if (color != null && color != banned)
            {
                colors.Add(color);
            }
        }
        if (colors.Count == 0)
        {
            return banned;
        }
        return colors.GetRandomElement();
    }

    /// <summary>
    /// Takes turns off (seconds on a time level).
    /// </summary>
    public void DecrementTurnCount(int count)
    {
        if (isTimeRestricted)
        {
            _leftTime = Math.Max(0, _leftTime - count * 1000);
        }
        else
        {
            _leftTurnCount = Math.Max(0, _leftTurnCount - count);
        }
        NotifyRestrictionCountChange();
    }

    /// <summary>
    /// Gives turns back (seconds on a time level).
    /// </summary>
    public void AddTurnsCount(int count)
    {
        if (isTimeRestricted)
        {
            _leftTime += count * 1000;
        }
        else
        {
            _leftTurnCount += count;
        }
        NotifyRestrictionCountChange();
    }

    /// <summary>
    /// An extra-turns or extra-time boost used during play.
    /// </summary>
    public void AddRestrictionBoostEffect(int effectCount)
    {
        IsProlongedByBoost = true;
        AddTurnsCount(effectCount);
    }

    /// <summary>
    /// Reverts one failed restriction with the amount the continue boost gives: turns, seconds,
    /// turns for every timer bomb, or locusts taken off their receivers. Once nothing has failed
    /// any more the level plays on.
    /// </summary>
    public void ContinuePlayWithBoost(int amount, int restrictionType)
    {
        IsProlongedByBoost = true;
        switch (restrictionType)
        {
            case RestrictionType.TURN:
            case RestrictionType.TIME:
            case RestrictionType.POINTS:
                AddTurnsCount(amount);
                break;
            case RestrictionType.BOMB:
                AddTimerBombTurns(amount);
                break;
            case RestrictionType.LOCUST:
                RemoveWinningLocusts(amount);
                break;
        }

        _failedRestrictions.Remove(restrictionType);
        if (_failedRestrictions.Count > 0)
        {
            _failedRestrictionType = _failedRestrictions[_failedRestrictions.Count - 1];
            return;
        }
        _failedRestrictionType = -1;
        isFinished = false;
    }

    private void AddTimerBombTurns(int turns)
    {
        for (LinkedListNode<BrickData> node = field.brickList.First; node != null; node = node.Next)
        {
            TimerBombBrickState bomb = node.Value.State as TimerBombBrickState;
            if (bomb != null)
            {
                bomb.AddTurns(turns);
            }
        }
        field.timerBombManager.OnTimerBombUpdateComplete(true);
    }

    private void RemoveWinningLocusts(int count)
    {
        List<BrickData> locusts = new List<BrickData>();
        for (LinkedListNode<BrickData> node = field.brickList.First; node != null; node = node.Next)
        {
            BrickData brick = node.Value;
            if (brick.isLocust && brick.FixedCell != null && brick.FixedCell.hasLocustReceiver && locusts.Count < count)
            {
                locusts.Add(brick);
            }
        }
        foreach (BrickData locust in locusts)
        {
            field.SimpleRemoveBrick(locust);
        }
        if (field.effectsManager.listener != null)
        {
            field.effectsManager.listener.OnLocustReset();
        }
    }

    /// <summary>
    /// Keeps the level busy (the timeline unsettled, the clock stopped) for ms, while an element
    /// plays its arrival.
    /// </summary>
    public void AddBlockEvent(int ms)
    {
        _blockEventCount++;
        timeLineManager.Add(ms, OnBlockEventEnd);
    }

    private void OnBlockEventEnd(object[] param)
    {
        _blockEventCount--;
    }

    /// <summary>
    /// The turn after a swap has ended on a settled board: the level may end right now.
    /// </summary>
    public void OnEndTurnAfterSwap()
    {
        UpdateLevelState();
    }

    public void Update(int timePassed)
    {
        timeLineManager.Update(timePassed);
        field.Update(timePassed);
        UpdateFrozenTime(timePassed);
        UpdateTime(timePassed);

        if (isFinished || !field.IsStable || !timeLineManager.IsStable)
        {
            return;
        }

        endTurnManager.TryToEndTurn();
        if (!isFinished && !endTurnManager.userMadeSwap && field.IsStable && timeLineManager.IsStable)
        {
            UpdateLevelState();
        }
    }

    private void UpdateFrozenTime(int timePassed)
    {
        if (frozenTimeLeft <= 0)
        {
            return;
        }

        frozenTimeLeft = Math.Max(0, frozenTimeLeft - timePassed);
        if (frozenTimeLeft == 0 && boostListener != null)
        {
            boostListener.OnFrozenStatusChanged();
        }
    }

    /// <summary>
    /// The clock of a time level runs while the goals are open, unless frozen or blocked.
    /// </summary>
    private void UpdateTime(int timePassed)
    {
        if (!isTimeRestricted || isFinished || isMainConditionsComplete || frozenTimeLeft > 0 || _blockEventCount > 0 || _leftTime <= 0)
        {
            return;
        }

        int seconds = LeftTurnCount;
        _leftTime = Math.Max(0, _leftTime - timePassed);
        if (LeftTurnCount != seconds)
        {
            NotifyRestrictionCountChange();
        }
    }

    private bool IsRestrictionExhausted
    {
        get { return isTimeRestricted ? _leftTime <= 0 : _leftTurnCount <= 0; }
    }

    /// <summary>
    /// On a settled board: the main goals met start the final effect; a restriction run out fails
    /// the level; after the final effect the level is won (after the sunset delay), or fails on
    /// points when the score goal is still open.
    /// </summary>
    private void UpdateLevelState()
    {
        if (isFinished || _isWinPending)
        {
            return;
        }

        if (!isMainConditionsComplete)
        {
            // A level with only the score goal plays its restriction out; the score decides after
            // the final effect.
            bool scoreOnly = conditionManager.TestScoreOnlyCondition();
            if ((!scoreOnly || IsRestrictionExhausted) && conditionManager.IsCompleteMainConditions())
            {
                isMainConditionsComplete = true;
                leftTurnBeforeEffects = LeftTurnCount;
                if (isTimeRestricted && SettingsLibrary.Instance.client != null)
                {
                    ChangeScore(LeftTurnCount * SettingsLibrary.Instance.client.convertionTimeToScore);
                }
            }
            else if (IsRestrictionExhausted)
            {
                SetFailedRestrictionType(isTimeRestricted ? RestrictionType.TIME : RestrictionType.TURN);
            }
            return;
        }

        if (!isFinalEffectDone)
        {
            if (PlayFinalEffectPass())
            {
                return;
            }
            isFinalEffectDone = true;
        }

        if (conditionManager.IsComplete())
        {
            // The board rests a moment (client levelSunsetDelay) before the level ends.
            _isWinPending = true;
            int delay = SettingsLibrary.Instance.client != null ? SettingsLibrary.Instance.client.levelSunsetDelay : 0;
            timeLineManager.Add(delay, OnSunsetDone);
        }
        else if (IsRestrictionExhausted)
        {
            SetFailedRestrictionType(RestrictionType.POINTS);
        }
    }

    private void OnSunsetDone(object[] param)
    {
        _isWinPending = false;
        isConditionsComplete = true;
        isFinished = true;
    }

    /// <summary>
    /// One pass of the final effect: a turn left scores and becomes a line brick, or, with no
    /// turns left, every special brick on the board is blown. False when there is nothing left to
    /// do.
    /// </summary>
    private bool PlayFinalEffectPass()
    {
        if (_finalEffectPasses >= MAX_FINAL_EFFECT_PASSES)
        {
            return false;
        }
        _finalEffectPasses++;

        if (!isTimeRestricted && _leftTurnCount > 0)
        {
            DecrementTurnCount(1);
            if (SettingsLibrary.Instance.client != null)
            {
                ChangeScore(SettingsLibrary.Instance.client.convertionTurnsToScore);
            }
            CellData cell = PickFinalEffectCell();
            if (cell != null)
            {
                SimpleBrickState state = (SimpleBrickState)cell.fixedBrick.State;
                if (UnityEngine.Random.value < 0.5f)
                {
                    state.TransformToHorLine();
                }
                else
                {
                    state.TransformToVerLine();
                }
            }
            return true;
        }

        List<BrickData> specials = new List<BrickData>();
        for (LinkedListNode<BrickData> node = field.brickList.First; node != null; node = node.Next)
        {
            if (node.Value.FixedCell != null && IsFinalEffectBrick(node.Value))
            {
                specials.Add(node.Value);
            }
        }
        foreach (BrickData brick in specials)
        {
            if (brick.FixedCell != null)
            {
                brick.TakeHit(HitType.FORCE, null, null);
            }
        }
        return specials.Count > 0;
    }

    private CellData PickFinalEffectCell()
    {
        List<CellData> cells = new List<CellData>();
        foreach (CellData cell in field.cells)
        {
            if (cell.fixedBrick != null && cell.fixedBrick.State is SimpleBrickState && !cell.fixedBrick.isBailer
                && !cell.coversBricks && !cell.hasFly)
            {
                cells.Add(cell);
            }
        }
        return cells.GetRandomElement();
    }

    private static bool IsFinalEffectBrick(BrickData brick)
    {
        return brick.State is LineBrickState || brick.State is BombBrickState || brick.State is ColorBombBrickState;
    }

    private void OnFieldBrickBlow(BrickData brick)
    {
        if (isMainConditionsComplete && !isFinalEffectDone && IsFinalEffectBrick(brick))
        {
            fxBrickCount++;
        }
    }

    private void NotifyRestrictionCountChange()
    {
        if (restrictionCountChangeHandler != null)
        {
            restrictionCountChangeHandler();
        }
    }

    public LevelSaveData SaveToObject()
    {
        return new LevelSaveData
        {
            score = _score,
            field = field.SaveToObject(),
            conditions = conditionManager.SaveToObject()
        };
    }

    /// <summary>
    /// Brings the board, goals and score back to a snapshot (rewind).
    /// </summary>
    public void LoadFromObject(LevelSaveData data)
    {
        RewindEnqueued = false;
        field.LoadFromObject(data.field);
        conditionManager.LoadFromObject(data.conditions);
        _score = data.score;
        conditionManager.SetCurrentScore(_score);
    }
}
