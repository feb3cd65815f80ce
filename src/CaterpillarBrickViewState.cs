/*
 * Animates a caterpillar brick as it walks along a chain of road cell elements, each linking to
 * the next. Loading spawns the pooled hamster_anim object, finds the road under the brick's cell
 * and faces it toward the next road. The brick state then calls OnMoveStart and OnMoveEnd for each
 * step, which tween the object, turn it ahead of corners and advance the current road. A trail is
 * shown while moving and hidden half a second after the last move, and OnWin hands the object to a
 * fly-out animation instead of despawning it.
 */
using DG.Tweening;
using QuickPool;
using UnityEngine;

public class CaterpillarBrickViewState : BaseBrickViewState, ICaterpillarListener
{
    /// <summary>
    /// The order Right, Up, Left, Down matches the rising 90 degree steps in GetAngle.
    /// </summary>
    public enum Direction
    {
        Right, Up, Left, Down,
        None
    }

    private Animator _animator;
    private TrailRenderer _trailRenderer;

    /// <summary>
    /// Road the caterpillar stands on; its nextRoad is the next step.
    /// </summary>
    private CaterpillarRoadCED _currentRoad;
    private Direction _currentDirection;
    /// <summary>
    /// Pending trail-hide coroutine, or null when none is scheduled.
    /// </summary>
    private Coroutine _trailTimeoutRoutine; 

    public CaterpillarBrickViewState()
    {
    }

    public override void Load(BrickData brick, BrickView view)
    {
        base.Load(brick, view);
        ((CaterpillarBrickState)_brick.State).caterpillarListener = this;
        AddIdleState(view);
    }

    private void AddIdleState(BrickView view)
    {
        _anim = PFPoolManager.Instance.Spawn("hamster_anim", false);
        _anim.transform.parent = view.brickLayer.transform;
        _anim.transform.localPosition = Vector3.zero;

        _animator = _anim.GetComponentInChildren<Animator>();

        _trailRenderer = _anim.GetComponentInChildren<TrailRenderer>();
        _trailRenderer.enabled = false;

        // The brick's cell must hold a road that has a next road, since the starting direction is
        // taken from the two.
        _currentRoad = _brick.FixedCell.GetElementData(typeof(CaterpillarRoadCED)) as CaterpillarRoadCED;
        _currentDirection = GetDirection(_currentRoad, _currentRoad.nextRoad);

        _anim.transform.localRotation = GetRotation(_currentDirection);
    }

    /// <summary>
    /// Checks run in a fixed order, so a diagonal step to the right reports Right. Rows grow
    /// downward, so a smaller row is Up, and a step matching none of the checks, including the same
    /// cell, reports Down.
    /// </summary>
    private Direction GetDirection(CaterpillarRoadCED sourceRoad, CaterpillarRoadCED targetRoad)
    {
        var from = sourceRoad.GetCell();
        var to = targetRoad.GetCell();
        if (to.col > from.col)
        {
            return Direction.Right;
        }
        
        if (to.row < from.row)
        {
            return Direction.Up;
        }

        if (to.col < from.col)
        {
            return Direction.Left;
        }
        
        return Direction.Down;
    }

    private Quaternion GetRotation(Direction targetDirection, Direction sourceDirection = Direction.None)
    {
        return Quaternion.Euler(0, 0, GetAngle(targetDirection, sourceDirection));
    }

    /// <summary>
    /// Right after Down gives 360 and Down after Right gives -90, so each turn stays a 90 degree
    /// step from the previous angle: Down (270) to Right is 360, and Right (0) to Down is -90.
    /// </summary>
    private int GetAngle(Direction targetDirection, Direction sourceDirection = Direction.None)
    {
        switch (targetDirection)
        {
            case Direction.Right:
                return sourceDirection == Direction.Down ? 360 : 0;
            case Direction.Up:
                return 90;
            case Direction.Left:
                return 180;
            case Direction.Down:
                return sourceDirection == Direction.Right ? -90 : 270;
            default:
                return 0;
        }
    }

    public override void Clear()
    {
        AbortTrailTimeoutRoutineIfNeed();
        if(_anim != null)
        {
            _anim.Despawn();
            _anim = null;
        }
        _animator = null;
        base.Clear();
    }

    public void OnMoveStart(CellData targetCell)
    {
        // The target uses the 1.1 pitch with the row negated for y, in world space, and keeps the
        // current z.
        float newX = targetCell.col*1.1f;
        float newY = targetCell.row*1.1f;

        TurnTrailOn();
        _animator.SetTrigger("impulse");

        // Killing old tweens first stops an unfinished move or turn from fighting the new one.
        _anim.transform.DOKill();

        const float moveDuration = 0.49f;
        _anim.transform.DOMove(new Vector3(newX, -newY, _anim.transform.position.z), moveDuration).SetEase(Ease.OutQuad);
        // If the road after the next one changes direction, the turn is tweened in the second half
        // of the move: a 0.245 s delay, then 0.245 s to rotate.
        if (_currentRoad.nextRoad.nextRoad != null)
        {
            var targetDirection = GetDirection(_currentRoad.nextRoad, _currentRoad.nextRoad.nextRoad);
            if (targetDirection != _currentDirection)
            {
                var targetRotation = GetRotation(targetDirection, _currentDirection);
                _anim.transform.DORotateQuaternion(targetRotation, moveDuration / 2f).SetDelay(moveDuration / 2f);
            }
        }
    }

    /// <summary>
    /// Snaps the object back to its local origin, drops running tweens and advances one road. The
    /// rotation is reset for the new segment only when a further road exists; otherwise the last
    /// facing is kept.
    /// </summary>
    public void OnMoveEnd()
    {
        _animator.ResetTrigger("impulse");
        _anim.transform.localPosition = Vector3.zero;
        _anim.transform.DOKill();

        TurnTrailOff();
        
        _currentRoad = _currentRoad.nextRoad;
        
        if (_currentRoad.nextRoad != null)
        {
            _currentDirection = GetDirection(_currentRoad, _currentRoad.nextRoad);
            _anim.transform.localRotation = GetRotation(_currentDirection); 
        }
    }

    /// <summary>
    /// Cancelling a pending hide keeps the trail visible across back-to-back moves.
    /// </summary>
    private void TurnTrailOn()
    {
        AbortTrailTimeoutRoutineIfNeed();
        _trailRenderer.enabled = true;
    }

    private void AbortTrailTimeoutRoutineIfNeed()
    {
        if (_trailTimeoutRoutine != null)
        {
            SingletonBehavior<MainBehavior>.Instance.StopCoroutine(_trailTimeoutRoutine);
            _trailTimeoutRoutine = null;
        }
    }

    /// <summary>
    /// Only one hide is scheduled at a time, and it clears its own handle when it runs.
    /// </summary>
    private void TurnTrailOff()
    {
        if (_trailTimeoutRoutine == null)
        {
            _trailTimeoutRoutine = SingletonBehavior<MainBehavior>.Instance.StartCoroutine(TrailTimeoutRoutine());
        }
    }
    
    private System.Collections.IEnumerator TrailTimeoutRoutine()
    {
        yield return new WaitForSeconds(.5f);
        _trailRenderer.enabled = false;
        _trailTimeoutRoutine = null;
    }

    /// <summary>
    /// _anim is nulled after being handed to the fly-out animation, so Clear does not despawn it
    /// mid-flight; the listener and brick are dropped so later events go nowhere.
    /// </summary>
    public void OnWin()
    {
        _view.fieldView.caterpillarRoadLayer.OnCaterpillarWin(_brick.FixedCell);
        _animator.SetTrigger("flightOut");
        TurnTrailOn();

        var anim = new CaterpillarFlyOutAnimation(_anim.transform, _currentDirection);
        _view.fieldView.animUpdater.Push(anim);

        _anim = null;

        if (_brick != null)
        {
            (_brick.State as CaterpillarBrickState).caterpillarListener = null;
        }
        _brick = null;
    }

    public override void OnBrickBlow(bool isForcedSimple)
    {
        base.OnBrickBlow(isForcedSimple);
        SingletonBehavior<MainBehavior>.Instance.StartCoroutine(OnBlow());
    }

    /// <summary>
    /// Shows a condition bubble at once, then removes the view from the field after 1.5 seconds if
    /// it is still set.
    /// </summary>
    private System.Collections.IEnumerator OnBlow()
    {
        TryCreateConditionBubble();

        yield return new WaitForSeconds(1.5f);
        if (_view != null)
        {
            _view.fieldView.RemoveBrickView(_view);
        }
    }

    private void TryCreateConditionBubble()
    {
        if (_view != null)
        {
            ConditionBubble.Instance.Create(_view.transform.localPosition, 2, -1);
        }
    }
}
