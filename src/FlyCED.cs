/*
 * A fly that covers its cell's brick, stops it falling out and blocks swaps, and moves around the
 * board as an actor. On Play it gets a target from the fly manager, locks that cell's fall and
 * schedules the flight on the level timeline. On landing it moves into the target, releases the
 * lock and requests a match at the cell it left. Any hit other than MOVE destroys it and schedules
 * a match check at its cell.
 */
using UnityEngine;

public class FlyCED : BaseCellElementData, ICellFallModifier, IActor, IFeedbacker
{
    public int incomingTime;

    public IFlyListener flyListener;
    public IFeedbacker  feedbackListener;

    public BrickData previousBrick;
    private ActorManager _manager;
    private CellData _targetCell;
    /// <summary>
    /// Set for flies that are not pregenerated, so a newly placed fly waits one Play before its
    /// first flight.
    /// </summary>
    private bool _skipNextTurn;
    /// <summary>
    /// Set when the fly is hit, so Fly and Land callbacks queued earlier on the timeline do
    /// nothing.
    /// </summary>
    private bool _isDead;

    /// <summary>
    /// Cell whose fall is locked for the current flight; Clear releases it if the fly goes away
    /// mid-flight.
    /// </summary>
    private CellData _lockedCell;

    private const int DELAY_BEFORE_FLIGHT = 200;
    private const int FLY_TIME_PER_CELL_MEAN = 45;
    private const int FLY_TIME_PER_CELL_VARIANCE = 15;

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        _field.actorManager.Add(this);
        _parentCell.hasFly = true;
        _parentCell.AddBrickCover(0);
        _parentCell.HasFeedback = true;

        _field.flyManager.Register(this);
        _skipNextTurn = !param.isPregenerated;
        incomingTime = param.incomingTime;

        previousBrick = parentCell.fixedBrick;
    }

    public bool TestIsAllowsBrickFallOut(bool diagonalMode)
    {
        return false;
    }

    public bool TestIsAllowsBrickFallIn(bool diagonalMode)
    {
        return true;
    }

    public ActorManager Manager
    {
        get { return _manager; }
        set { _manager = value; }
    }

    public void Play()
    {
        if (_skipNextTurn)
        {
            _skipNextTurn = false;
            return;
        }

        // Without a destination the fly stays put and locks nothing this turn.
        _targetCell = _field.flyManager.GetDestinationCell(this);
        if (_targetCell == null)
        {
            return;
        }

        if (flyListener != null)
            flyListener.OnReadyToFly(_targetCell, DELAY_BEFORE_FLIGHT);

        // The target stays locked from here until Land or Clear, so no brick falls into it during
        // the flight.
        _field.fallManager.AddCellFallLock(_targetCell);
        _lockedCell = _targetCell;
        _field.level.timeLineManager.Add(DELAY_BEFORE_FLIGHT, param => Fly(), null, "fly before flight");
    }

    private void Fly()
    {
        if (_isDead)
        {
            return;
        }
        // Straight-line distance in cells: 3 rows and 4 columns away gives 5, so 225 plus 15 times
        // Random.Range(-1, 1), which for ints returns -1 or 0, giving 210 or 225.
        double distance = System.Math.Sqrt(((_targetCell.row - _parentCell.row) * (_targetCell.row - _parentCell.row)) +
                                   ((_targetCell.col - _parentCell.col) * (_targetCell.col - _parentCell.col)));
        double flyTime = distance * FLY_TIME_PER_CELL_MEAN +
                        FLY_TIME_PER_CELL_VARIANCE * Random.Range(-1, 1);
        if (flyListener != null)
            flyListener.OnFly(_targetCell, (int) flyTime);

        _field.level.timeLineManager.Add((int) flyTime, param => Land(), null, "fly fly");
    }

    private void Land()
    {
        if (_isDead)
        {
            return;
        }
        // Kept before the transfer, because OnChangeParentCell replaces _parentCell.
        CellData departureCell = _parentCell;
        _targetCell.TransferElementFrom(_parentCell, typeof(FlyCED));
        _field.fallManager.RemoveCellFallLock(_targetCell);
        _lockedCell = null;
        _field.matchManager.MatchAtLanding(departureCell);
        if (flyListener != null)
            flyListener.OnLand();
    }

    public override void Clear()
    {
        _manager.Remove(this);
        _manager = null;
        previousBrick = null;
        _targetCell = null;

        // Releases a lock left by a flight that never landed.
        if (_lockedCell != null)
        {
            _lockedCell.field.fallManager.RemoveCellFallLock(_lockedCell);
            _lockedCell = null;
        }

        base.Clear();
    }

    public override bool IsAllowSwap { get { return false; } }

    /// <summary>
    /// Every hit type returns true, so CellData.TakeHit ends at the fly and the brick beneath it is
    /// not hit.
    /// </summary>
    public override bool TakeHit(int hitType, ColorLibItem hitColor)
    {
        if (hitType != HitType.MOVE)
        {
            if (listener != null)
                listener.OnDestroyed();
            // Copied to locals before RemoveElement runs Clear on this element, so the delayed
            // match uses the cell held before removal.
            FieldData field = _field;
            CellData cell = _parentCell;

            _field.flyManager.Unregister(this);
            _field.level.ChangeScore(_libItem.points);
            _parentCell.RemoveElement(this);
            _isDead = true;

            field.delayedEffectManager.Add(new DelayedEffect(param => field.matchManager.MatchAtLanding((CellData)param[0]), cell));
        }
        
        return true;
    }

    /// <summary>
    /// Moves feedback, the fly flag and the brick cover from the old cell to the new one, first
    /// recording the old cell's brick.
    /// </summary>
    public override void OnChangeParentCell(CellData newCell)
    {
        previousBrick = _parentCell.fixedBrick;

        _parentCell.HasFeedback = false;
        _parentCell.hasFly = false;
        _parentCell.RemoveBrickCover();

        _parentCell = newCell;
        newCell.hasFly = true;
        newCell.HasFeedback = true;
        newCell.AddBrickCover(0);
    }

    public override void OnRemovedFromCell()
    {
        _parentCell.hasFly = false;
        _parentCell.RemoveBrickCover();
    }

    public void FeedbackOn()
    {
        if (feedbackListener != null)
        {
            feedbackListener.FeedbackOn();
        }
    }

    public void FeedbackOff()
    {
        if (feedbackListener != null)
        {
            feedbackListener.FeedbackOff();
        }
    }

    public void FeedbackImpulse()
    {
        if (feedbackListener != null)
        {
            feedbackListener.FeedbackImpulse();
        }
    }
    
    public override CEDParamStruct SaveToObject()
    {
        return new CEDParamStruct { id = _libItem.id };
    }
}
