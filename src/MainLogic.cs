/*
 * Runs one level session: it holds the input, decision and boost logic and the field view, starts
 * and finishes play, drives per-frame updates and keeps a list of level snapshots for rewinding.
 * Save inserts a snapshot at _nextSaveSlot, AdvanceSaveSlot moves that slot to the end of the
 * list, and Rewind restores the snapshot before the last one. Start, Save, Rewind,
 * ApplyRestrictionBoost and RevertFailedRestrictions each report RewindPossible through
 * onRewindAvailabilityChanged. SetLogic must run before Start, and the history exists only between
 * Start and Finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MainLogic
{
    public bool isFinished;
    public bool isSuccess;
    public Action<bool> onRewindAvailabilityChanged;

    readonly LevelData _level;
    IInputLogic _userInputLogic;
    IDecisionLogic _decisionLogic;
    IBoostLogic _boostLogic;
    BaseFieldView _fieldView;

    /// <summary>
    /// Nesting counter: each Pause adds one, each Resume takes one, and Update does nothing while
    /// it is above zero.
    /// </summary>
    int _pauseCount;
    bool _isStarted;
    bool _isAborted;

    /// <summary>
    /// Index where the next Save inserts; Save itself does not move it.
    /// </summary>
    int _nextSaveSlot;
    List<LevelSaveData> _saveData;

    public float timeScale;

    public MainLogic(LevelData level)
    {
        _level = level;
    }

    public void SetLogic(IInputLogic userInputLogic, IDecisionLogic decisionLogic, IBoostLogic boostLogic)
    {
        _userInputLogic = userInputLogic;
        _decisionLogic = decisionLogic;
        _boostLogic = boostLogic;
        // Init lets the boost logic register its callbacks with the decision logic, so that logic
        // is assigned before this call.
        _boostLogic.Init();
    }

    public void SetView(BaseFieldView fieldView)
    {
        _fieldView = fieldView;
    }

    public void Start()
    {
        timeScale = 1f;

        isFinished = false;
        isSuccess = false;

        _level.StartPlaying();
        _userInputLogic.Start();
        
        _isStarted = true;
        _isAborted = false;

        // A fresh history on every start, so a rewind cannot reach a previous session.
        _saveData = new List<LevelSaveData>();
        _nextSaveSlot = 0;

        if(onRewindAvailabilityChanged != null)
            onRewindAvailabilityChanged(RewindPossible);
    }

    public void Finish()
    {
        _userInputLogic.Finish();
        _boostLogic.Finish();
        _isStarted = false;
        // With the history gone RewindPossible is false, and Save, AdvanceSaveSlot and
        // HistoryLength cannot be used until the next Start.
        _saveData = null;
        _nextSaveSlot = 0;
    }
    
    public void Abort()
    {
        _level.AbortPlaying();
        isFinished = true;
        isSuccess = false;
        _isAborted = true;
    }

    public void Update(int timePassed)
    {
        if (_pauseCount > 0 || !_isStarted)
            return;

        // The level only advances while active, but input and the view keep ticking.
        if(_level.isActive)
        {
            _level.Update(timePassed);
        }
        _userInputLogic.Update(timePassed);

        if(_fieldView != null)
            _fieldView.Tick(timePassed);
    }
    
    public void ApplyRestrictionBoost(int effectCount)
    {
        _level.AddRestrictionBoostEffect(effectCount);
        // Dropping the history keeps a rewind from restoring a state from before the restriction
        // effect was added.
        _saveData.Clear();
        _nextSaveSlot = 0;
        if (onRewindAvailabilityChanged != null)
            onRewindAvailabilityChanged(RewindPossible);
    }

    public void FinishLevelWithFail()
    {
        _level.AbortPlaying();
        isFinished = true;
        isSuccess = false;
    }

    public void Pause()
    {
        _pauseCount++;
        _userInputLogic.Pause();
    }
    
    public void Resume()
    {
        _pauseCount--;
        _userInputLogic.Resume();
    }

    public bool IsPaused()
    {
        return _pauseCount > 0;
    }

    public bool IsAborted
    {
        get { return _isAborted ; }
    }

    public float HotScore
    {
        // On failure this is the condition manager's completion percentage; on success it is 0.
        get { return isSuccess ? 0f : _level.conditionManager.CompletePercentage; }
    }

    public float CompletionScore
    {
        get
        {
            // The luck manager's score is used after a failure, after a boost prolonged the level,
            // or when only a score condition is tested; it receives true when the level failed.
            if(!isSuccess || _level.IsProlongedByBoost || _level.conditionManager.TestScoreOnlyCondition())
                return _level.luckManager.GetCompletionScore(!isSuccess);
            else
                return _level.CompletionScore;
        }
    }

    public bool RewindPossible
    {
        // Needs two snapshots because Rewind loads the one before the last.
        get { return _saveData != null && _saveData.Count > 1; }
    }
    
    public IBoostLogic BoostLogic => _boostLogic;
    public LevelData Level => _level;
    public IDecisionLogic DecisionLogic => _decisionLogic;
    public IInputLogic UserInputLogic => _userInputLogic;

    public void AdvanceSaveSlot()
    {
        // Moves the insert point to the end so the next Save appends; otherwise Save keeps
        // inserting at the same index. With [A, B] and slot 0, Save(C) gives [C, A, B]; after
        // AdvanceSaveSlot it gives [A, B, C].
        _nextSaveSlot = _saveData.Count;
    }

    public int HistoryLength => _saveData.Count;
    
    
    public void Save(bool needsTurnIncrement = false)
    {
        LevelSaveData saveData = _level.SaveToObject();
        saveData.needsTurnIncrement = needsTurnIncrement;
        _saveData.Insert(_nextSaveSlot, saveData);

        if (onRewindAvailabilityChanged != null)
            onRewindAvailabilityChanged(RewindPossible);
    }
    
    public void ClearView()
    {
        if (_fieldView != null)
            _fieldView.Clear();
    }

    public void ReloadView()
    {
        if (_fieldView != null)
            _fieldView.Load();    
    }
    
    public void Rewind()
    {
        // The view is cleared before loading and reloaded afterwards, so it is rebuilt from the
        // restored state.
        ClearView();
        // Requires RewindPossible; the last snapshot stands for the current state, so the one
        // before it is loaded.
        _level.LoadFromObject(_saveData[_saveData.Count - 2]);
        // A turn is given back only on levels without a time restriction, and only when the
        // discarded snapshot was saved with needsTurnIncrement.
        if(!_level.isTimeRestricted)
            if(_saveData[_saveData.Count - 1].needsTurnIncrement)
                _level.AddTurnsCount(1);
        _saveData.RemoveAt(_saveData.Count - 1);
        // From [A, B, C], B is loaded and the list becomes [A, B] with the slot at 1, so a Save
        // before AdvanceSaveSlot inserts ahead of B.
        _nextSaveSlot = _saveData.Count - 1;
        
        LevelScreen.Instance.OnRewind();

        ReloadView();

        if (onRewindAvailabilityChanged != null)
            onRewindAvailabilityChanged(RewindPossible);
    }
    
    public void RevertFailedRestrictions(int additionalTurnsCount = 0)
    {
        // Iterates over a copy, so the loop is unaffected by any change ContinuePlayWithBoost
        // makes to failedRestrictions.
        List<int> failedRestrictionsList = new List<int>(_level.failedRestrictions);

        for (int i = 0; i < failedRestrictionsList.Count; i++)
        {
            switch (failedRestrictionsList[i])
            {
                case RestrictionType.TURN:
                    _level.ContinuePlayWithBoost(additionalTurnsCount, RestrictionType.TURN);
                    break;
                case RestrictionType.TIME:
                    _level.ContinuePlayWithBoost(BoostLibrary.Instance.GetItem(BoostLibrary.ID_ADDITIONAL_TIME).properties[0].value, RestrictionType.TIME);
                    break;
                case RestrictionType.BOMB:
                    _level.ContinuePlayWithBoost(BoostLibrary.Instance.GetItem(BoostLibrary.ID_ADDITIONAL_TIMERBOMB_TURNS).properties[0].value, RestrictionType.BOMB);
                    break;
                case RestrictionType.LOCUST:
                    _level.ContinuePlayWithBoost(1, RestrictionType.LOCUST);
                    break;
                case RestrictionType.POINTS:
                    // A failed points restriction gets extra time on time-restricted levels and
                    // extra turns otherwise, each taken from the first property value of the
                    // matching boost.
                    _level.ContinuePlayWithBoost(_level.isTimeRestricted ? BoostLibrary.Instance.GetItem(BoostLibrary.ID_ADDITIONAL_TIME).properties[0].value : BoostLibrary.Instance.GetItem(BoostLibrary.ID_EXTRA_TURNS).properties[0].value, RestrictionType.POINTS);
                    break;
            }
        }
        
        // History is reset after continuing, so a rewind cannot return to a state from before the
        // extra play was granted.
        _saveData.Clear();
        _nextSaveSlot = 0;
        
        if (onRewindAvailabilityChanged != null)
            onRewindAvailabilityChanged(RewindPossible);
    }
}
