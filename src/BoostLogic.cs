/*
 * Turns a boost chosen in the level UI into an action on the field. Init registers
 * OnBoostActivated with the decision logic. When a boost is activated, that logic is asked whether
 * it may be used, the boost is marked active on the level, and a StrategyValue is picked by boost
 * id. The strategy's prepare step either asks for confirmation at once or subscribes handlers to
 * the field's mouse events. Those handlers convert pixel positions to cells and call exec with the
 * arguments that boost needs. After a successful exec, OnBoostUsed raises OnBoostApplied and
 * ClearActives drops the active boost, the strategy, the chosen cells and every mouse
 * subscription.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BoostLogic : IBoostLogic
{
    /// <summary>
    /// Raised by OnBoostUsed with the level's active boost after a strategy has run.
    /// </summary>
    public static event Action<BoostLibItem> OnBoostApplied;
    public static event Action<BoostLibItem> OnBoostFromPetApplied;

    public LevelData Level { get; set; }

    private MainLogic _mainLogic;
    private FieldViewHitArea _fieldSpace;

    private LevelData _level;
    /// <summary>
    /// First cell of a glove swap, set on mouse down; _secondCell follows the drag and is then
    /// replaced by the cell under the release point.
    /// </summary>
    private CellData _firstCell;
    private CellData _secondCell;

    /// <summary>
    /// Strategy of the boost currently waiting for input; null when none is active. The mouse
    /// handlers dereference it without a check, so they must be unsubscribed whenever it is reset,
    /// which ClearActives does.
    /// </summary>
    private StrategyValue _strategy;
    private Dictionary<int, StrategyValue> _strategies;
    private bool _boostFromPetActivated;

    /// <summary>
    /// Per-boost behaviour. Prepare sets up input. Exec runs the boost with an argument array whose
    /// layout depends on prepare: [cell] for one-click, [first, second] for glove, [direction,
    /// cell] for directed and null for no-click. It returns whether the boost took effect. Check is
    /// an optional precondition read only by ProcessNoClickBoost, and isVertical is read only by
    /// OnDirectedFieldMouseClick.
    /// </summary>
    private class StrategyValue
    {
        public Action prepare;
        public Func<object[], bool> exec;
        public Func<bool> check;
        public bool isVertical;
    }

    public BoostLogic(LevelData level, MainLogic mainLogic, FieldViewHitArea fieldSpace)
    {
        _mainLogic = mainLogic;
        _fieldSpace = fieldSpace;
        _level = level;

        // Keys are boost ids; an id missing here is activated and then cleared straight away in
        // OnBoostActivated. The check entries are method groups, so each delegate is bound to the
        // boostManager instance present when the constructor runs, whereas the exec lambdas read
        // _level.boostManager again on every call.
        _strategies = new Dictionary<int, StrategyValue>
        {
            [BoostLibrary.ID_ACTION_HIT] = new StrategyValue
            {
                prepare = Process1ClickBoost,
                exec = param => { return _level.boostManager.TryProcessSlingshot((CellData)param[0]); }
            },
            [BoostLibrary.ID_ACTION_FREE_SWAP] = new StrategyValue
            {
                prepare = ProcessGloveClickBoost,
                exec = param =>
                {
                    _level.boostManager.ProcessGlove((CellData)param[0], (CellData)param[1]);
                    return true;
                }
            },
            [BoostLibrary.ID_ACTION_TRANSFORM_TO_LINE] = new StrategyValue
            {
                prepare = Process1ClickBoost,
                exec = param => { return _level.boostManager.TryProcessMachete((CellData)param[0]); }
            },
            [BoostLibrary.ID_SHUFFLE] = new StrategyValue
            {
                prepare = ProcessNoClickBoost,
                exec = param =>
                {
                    _level.boostManager.ProcessShuffle();
                    return true;
                },
                check = null
            },
            [BoostLibrary.ID_SHOVEL] = new StrategyValue
            {
                prepare = ProcessNoClickBoost,
                exec = param =>
                {
                    _level.boostManager.ProcessShovel();
                    return true;
                },
                check = _level.boostManager.CanUseShovel
            },
            [BoostLibrary.ID_CUTCHAINS] = new StrategyValue
            {
                prepare = ProcessNoClickBoost,
                exec = param =>
                {
                    _level.boostManager.ProcessCutChains();
                    return true;
                },
                check = _level.boostManager.CanUseCutChains
            },
            [BoostLibrary.ID_ROCKET] = new StrategyValue
            {
                prepare = ProcessDirectedBoost,
                exec = param => { return _level.boostManager.TryProcessRocket((Vector2)param[0], (CellData)param[1]); },
                isVertical = true
            },
            [BoostLibrary.ID_FREEZE_TIME] = new StrategyValue
            {
                prepare = ProcessNoClickBoost,
                exec = param => { return _level.boostManager.ProcessFreezeTime(); },
                check = _level.boostManager.CanFreezeTime,
            },
            [BoostLibrary.ID_SWATTER] = new StrategyValue
            {
                prepare = ProcessNoClickBoost,
                exec = param =>
                {
                    _level.boostManager.ProcessSwatter();
                    return true;
                },
                check = _level.boostManager.CanUseSwatter
            },
            [BoostLibrary.ID_FAN] = new StrategyValue
            {
                prepare = ProcessNoClickBoost,
                exec = param =>
                {
                    _level.boostManager.ProcessFan();
                    return true;
                },
                check = _level.boostManager.CanUseFan
            },
            [BoostLibrary.ID_SPRAWL_LINE] = new StrategyValue
            {
                prepare = ProcessDirectedBoost,
                exec =
                    param => { return _level.boostManager.ProcessSprawlLine((Vector2)param[0], (CellData)param[1]); },
                isVertical = false
            },
            [BoostLibrary.ID_DISTILLATION] = new StrategyValue
            {
                prepare = Process1ClickBoost,
                exec = param => { return _level.boostManager.ProcessDistillation((CellData)param[0]); }
            },
            [BoostLibrary.ID_REWIND] = new StrategyValue
            {
                prepare = ProcessNoClickBoost,
                exec = param =>
                {
                    _level.boostManager.ProcessRewind();
                    return true;
                },
                check = CanUseRewind
            },
            [BoostLibrary.ID_DARTS] = new StrategyValue
            {
                prepare = ProcessNoClickBoost,
                exec = param =>
                {
                    _level.boostManager.ProcessDarts();
                    return true;
                }
            },
            [BoostLibrary.ID_LANTERN] = new StrategyValue
            {
                prepare = Process1ClickBoost,
                exec = param => { return _level.boostManager.TryProcessLantern((CellData)param[0]); }
            }
        };
    }

    void Process1ClickBoost()
    {
        _mainLogic.DecisionLogic.SetCancelBoostCallback(BoostCancelCallback);
        // The boost fires on mouse release; the handler stays subscribed until ClearActives, so a
        // click that hits no cell or that exec rejects leaves the boost waiting for another click.
        _fieldSpace.mouseUpDelegate += On1ClickFieldMouseClick;
    }

    void On1ClickFieldMouseClick(float x, float y)
    {
        int row = PixToCell(y);
        int column = PixToCell(x);
        UserLogicClickCallback(_level.field.GetCell(row, column));
    }

    public void Init()
    {
        _mainLogic.DecisionLogic.SetBoostUsedCallback(OnBoostActivated);
    }

    public void OnBoostActivated(BoostLibItem boost)
    {
        // Activation is ignored while either the field or the time line reports it is not stable.
        if (!_mainLogic.Level.field.IsStable || !_mainLogic.Level.timeLineManager.IsStable)
        {
            return;
        }
        
        // Choosing the boost that is already active switches it off instead of restarting it.
        if (_level.ActiveBoost == boost)
        {
            ClearActives();
            return;
        }
        _boostFromPetActivated = false;
        // Clearing first removes handlers left by a previously chosen boost, so only the new
        // strategy's handlers end up subscribed.
        ClearActives();
        _mainLogic.DecisionLogic.CheckCanUseBoost(boost, success =>
        {
            if (success)
            {
                Debug.Log("Boost on level activated. BoostId: " + boost.title);
                _level.SetActiveBoost(boost);
                if (!_strategies.ContainsKey(boost.id))
                {
                    ClearActives();
                    return;
                }

                // _strategy must be set before prepare runs, because ProcessNoClickBoost reads
                // _strategy.check and, with UserDecisionLogic confirming at once, calls exec from
                // inside prepare.
                _strategy = _strategies[boost.id];
                _strategy.prepare();
            }
        });
    }

    void ClearActives()
    {
        // Highlight clearing applies only when the input logic is the concrete UserInputLogic;
        // other IInputLogic implementations are skipped.
        var inputLogic = _mainLogic.UserInputLogic as UserInputLogic;
        if (inputLogic != null)
        {
            inputLogic.ClearBrickHighlight();
        }
        _level.ClearActiveBoost();
        _strategy = null;
        _mainLogic.DecisionLogic.ClearCancelBoostCallback();
        _firstCell = null;
        _secondCell = null;
        // Removing a handler that is not subscribed leaves a C# delegate unchanged, so every
        // possible handler is removed whichever mode is active, and ClearActives can be called in
        // any state.
        _fieldSpace.mouseDownDelegate -= OnGloveFieldMouseDown;
        _fieldSpace.mouseDragDelegate -= OnGloveFieldMouseMove;
        _fieldSpace.mouseUpDelegate -= OnGloveFieldMouseUp;
        _fieldSpace.mouseUpDelegate -= On1ClickFieldMouseClick;
        _fieldSpace.mouseUpDelegate -= OnDirectedFieldMouseClick;
    }

    public void Finish()
    {
        ClearActives();
    }

    public void ClearBoost()
    {
        ClearActives();
    }

    void UserLogicClickCallback(CellData cell)
    {
        if (cell == null)
            return;

        // Exec returning false keeps the boost active with its click handler still subscribed, so
        // the player can pick another cell.
        if (_strategy.exec(new object[] { cell }))
        {
            OnBoostUsed();
            ClearActives();
        }
    }

    void BoostCancelCallback(bool isCanceled)
    {
        if (isCanceled)
        {
            ClearActives();
        }
    }

    void ProcessGloveClickBoost()
    {
        _fieldSpace.mouseDownDelegate += OnGloveFieldMouseDown;
    }
    
    bool CanUseRewind()
    {
        return _mainLogic.RewindPossible;
    }

    void OnGloveFieldMouseDown(float x, float y)
    {
        int row = PixToCell(y);
        int column = PixToCell(x);
        _firstCell = _level.field.GetCell(row, column);

        // An invalid first cell leaves only the mouse-down handler subscribed, so the next press
        // tries again; a valid one switches to drag and release handling and stops listening for
        // new presses.
        if (!_level.boostManager.IsValidGloveTarget(_firstCell))
        {
            return;
        }
        _fieldSpace.mouseDragDelegate += OnGloveFieldMouseMove;
        _fieldSpace.mouseUpDelegate += OnGloveFieldMouseUp;

        _fieldSpace.mouseDownDelegate -= OnGloveFieldMouseDown;
    }

    void OnGloveFieldMouseMove(float x, float y)
    {
        int row = PixToCell(y);
        int column = PixToCell(x);
        _secondCell = _level.field.GetCell(row, column);
    }

    void OnGloveFieldMouseUp(float x, float y)
    {
        // A release without any drag onto a different cell cancels the swap and clears the boost.
        if (_secondCell == null || _secondCell == _firstCell)
        {
            ClearActives();
        }
        else
        {
            int row = PixToCell(y);
            int column = PixToCell(x);
            // The target is taken again from the release point, which can differ from the last
            // cell seen during the drag.
            _secondCell = _level.field.GetCell(row, column);
            TryExecuteBoost();
        }
    }

    void TryExecuteBoost()
    {
        if (_secondCell == null || _secondCell == _firstCell ||
            !_level.boostManager.IsValidGloveTarget(_secondCell))
        {
            ClearActives();
            return;
        }


        // The glove exec always returns true, so its result is not checked; the active boost is
        // reported before ClearActives calls ClearActiveBoost.
        _strategy.exec(new object[] { _firstCell, _secondCell });
        OnBoostUsed();
        ClearActives();
    }

    void ProcessNoClickBoost()
    {
        // A null check means the boost has no precondition; when check fails the boost is dropped
        // without asking for confirmation.
        if (_strategy.check == null || _strategy.check())
        {
            _mainLogic.DecisionLogic.ConfirmUseBoost(_level.ActiveBoost, OnConfirmResult);
        }
        else
        {
            ClearActives();
        }
    }

    void OnConfirmResult(bool result)
    {
        if (!result)
        {
            ClearActives();
            return;
        }

        // No-click boosts take no arguments, so exec gets null.
        _strategy.exec(null);
        OnBoostUsed();
        ClearActives();
    }

    void ProcessDirectedBoost()
    {
        _fieldSpace.mouseUpDelegate += OnDirectedFieldMouseClick;
    }

    private void OnDirectedFieldMouseClick(float x, float y)
    {
        int row = PixToCell(y);
        int column = PixToCell(x);
        CellData cell = _level.field.GetCell(row, column);

        // Missing or disabled cells are ignored and the handler stays subscribed for another
        // click.
        if (cell == null || !cell.isEnabled)
            return;

        // Vertical strategies get (0, 1) and horizontal ones (1, 0); the rocket is set up as
        // vertical and the sprawl line as horizontal.
        Vector2 direction = new Vector2(_strategy.isVertical ? 0 : 1, _strategy.isVertical ? 1 : 0);

        // Unlike the one-click path, the boost is cleared after any click on an enabled cell,
        // whether or not exec took effect.
        if(_strategy.exec(new object[] { direction, cell }))
        {
            OnBoostUsed();
            ClearActives();
        }
        ClearActives();
    }

    public void OnBoostUsed()
    {
        _mainLogic.UserInputLogic.NotifyUserIsActive();
        // Reads the level's active boost, so this must run before ClearActives resets it.
        OnBoostApplied?.Invoke(_level.ActiveBoost);
    }

    /// <summary>
    /// Maps a coordinate to a row or column index on a grid of pitch 1.1 times fieldScale, with
    /// index 0 starting 0.55 before the origin. With fieldScale 1, 1.0 becomes 1.55 / 1.1 ≈ 1.41,
    /// giving index 1, and 0.5 becomes 1.05 / 1.1 ≈ 0.95, giving index 0. An input of -0.6 becomes
    /// -0.05, which is negative and yields -1000 rather than a floor of -1.
    /// </summary>
    protected int PixToCell(float pix)
    {
        pix += 0.55f;
        return pix < 0 ? -1000 : Mathf.FloorToInt(pix / (1.1f * BaseFieldView.fieldScale));
    }
}
