/*
 * A countdown actor that blocks bricks, swaps and falls. Each time the countdown runs out it
 * rotates its cell through the effects manager and restarts at the period. Init either restores a
 * saved remaining count or starts from period plus delay. SaveToObject writes the remaining count
 * as overrideDelay, so on reload the restore branch picks it up.
 */
using System;

public class RotatorCED : BaseCellElementData, ICellFallModifier, IActor
{
    private ActorManager _actorManager;
    
    private int _period;
    private int _turnLeft;
    private bool _isInInitialDelay;

    public RotatorCED()
    {
      
    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);

        _period = param.period;
        // A period below 1 becomes 1, which at the least rotates on every Play.
        _period = Math.Max(1, _period);

        
        if (param.overrideDelay > 0)
        {
            _turnLeft = param.overrideDelay;
            _isInInitialDelay = param.isInitialDelay;
        }
        else
        {
            int delay = param.delay;
                        
            // E.g. period 3 and delay 2 give 5: Plays take it 5→4→3→2→1, the fifth Play rotates,
            // and then every third Play rotates.
            _turnLeft = _period + delay;
            _isInInitialDelay = delay > 0;
        }
        
        _field.actorManager.Add(this);

        blocksBricks = true;

        parentCell.hasRotator = true;
    }

    #region ICellFallModifier     

    public bool TestIsAllowsBrickFallOut(bool diagonalMode)
    {
        return false;        
    }

    public bool TestIsAllowsBrickFallIn(bool diagonalMode)
    {
        return false;
    }

    #endregion ICellFallModifier
    
    public ActorManager Manager
    {
        get { return _actorManager; }
        set { _actorManager = value; }
    }    

    public int TurnLeft
    {
        get { return _turnLeft; }
    }    
    
    public override bool IsAllowSwap
    {
        get { return false; }
    }

    public bool IsInInitialDelay
    {
        get { return _isInInitialDelay; }
    }
    
    public int Period
    {
        get { return _period; }
    }
    
    #region IActor implementation

    public void Play()
    {
        // A count of 1 means this Play ends the countdown, so the rotation fires now and the
        // initial delay is over.
        if (_turnLeft <= 1)
        {
            _parentCell.field.effectsManager.Rotate(_parentCell);
            _turnLeft = _period;
            _isInInitialDelay = false;
        }
        else
        {
            _turnLeft--;
        }

        if (listener != null)
        {
            listener.OnElementSpecificDataChanged();
        }
    }    
    
    #endregion IActor implementation
    
    public override void Clear()
    {
        _parentCell.hasRotator = false;
        // The cell flag is cleared before _parentCell is dropped; the actor manager must already
        // be set for the removal.
        _parentCell = null;
        _actorManager.Remove(this);
        _actorManager = null;
        base.Clear();
    }
    
    public override CEDParamStruct SaveToObject()
    {
        var result = new CEDParamStruct
        {
            id = _libItem.id,
            overrideDelay = _turnLeft,
            period = _period,
            isInitialDelay = _isInInitialDelay
        };
        return result;
    }
}
