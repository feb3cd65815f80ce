/*
 * Flies one icon along a curved path between two transforms, then plays an end animation and hides
 * it. StartAnimation stores the endpoints and timing, then waits out the delay in a coroutine run
 * on the MainBehavior singleton. Fly puts the item at the start and tweens it through a bent
 * middle point to the target. When the tween ends, OnFlyDone fires and the animator plays "Play";
 * entering the Empty state then hides the display. Clear, StopAnimation and OnDestroy kill
 * whichever tween or coroutine is still running.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class SoftFlightAnimation : MonoBehaviour
{
    [Header("Animations")]
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private GameObject _display;

    [SerializeField]
    private GameObject _particle;

    [SerializeField]
    private AnimatorStateEvent _animatorListener;

    private Transform _itemTransform;

    private Tweener _tween;

    private Coroutine _routine;

    private Transform _from;
    private Transform _to;

    private float _curveCoefficient;
    private Vector3 _curveOffset;

    private float _animDelay;
    private float _flightDuration;

    private const float START_DELAY = 0.5f;

    public void Init()
    {
        _display.SetActive(false);

        _itemTransform = gameObject.transform;

        // The key check keeps a repeated Init from registering the Empty handler twice.
        if (!_animatorListener.statesEnterActions.ContainsKey("Empty"))
            _animatorListener.statesEnterActions.Add("Empty", OnAnimatorDone);
    }

    public void StartAnimation(Transform from,
                                Transform to,
                                Vector3 curveOffset,
                                float flyDuration=0.5f,
                                float curveCoefficient=0.7f,
                                float delay=START_DELAY)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        _from = from;
        _to = to;
        _flightDuration = flyDuration;
        _curveCoefficient = curveCoefficient;
        _curveOffset = curveOffset;
        _animDelay = delay;

        // A restart stops the pending coroutine on the same singleton that started it, so only the
        // latest delay leads to a flight.
        if (_routine != null)
        {
            SingletonBehavior<MainBehavior>.Instance.StopCoroutine(_routine);
            _routine = null;
        }

        _routine = SingletonBehavior<MainBehavior>.Instance.StartCoroutine(StartAnimRoutine());
    }

    private IEnumerator StartAnimRoutine()
    {
        yield return new WaitForSeconds(_animDelay);
        Fly();
    }

    private void Fly()
    {
        _routine = null;

        if (_tween != null)
        {
            _tween.Kill();
            _tween = null;
        }

        // The animator stays off for the whole flight; OnTweenDone turns it back on.
        _animator.enabled = false;    
        _display.SetActive(true);

        if (_particle != null)
            _particle.SetActive(true);

        _itemTransform.position = _from.position;

        _tween = _itemTransform.DOPath(new Vector3[] { GetMiddlePos(_curveCoefficient), _to.position }, _flightDuration, PathType.CatmullRom).SetEase(Ease.InOutSine);

        _tween.OnComplete(OnTweenDone);
    }

    private Vector3 GetMiddlePos(float lerp)
    {
        // This runs after the item is placed at the start, so the lerp spans start to target. From
        // (0,0,0) to (10,0,0) with 0.7 it gives (7,0,0). The offset is added in the item's local
        // space, so with an identity transform an offset of (0,2,0) bends the path through
        // (7,2,0).
        var middlePos =  Vector3.Lerp(_itemTransform.position, _to.position, lerp);

        var localPos = _itemTransform.InverseTransformPoint(middlePos);
        localPos += _curveOffset;
        middlePos = _itemTransform.TransformPoint(localPos);

        return middlePos;
    }

    private void OnTweenDone()
    {
        _animator.enabled = true;
        _animator.Play("Play");

        if (_particle != null)
            _particle.SetActive(false);

        if (OnFlyDone != null)
            OnFlyDone();

        _tween = null;
    }

    private void OnAnimatorDone()
    {
        _animator.enabled = false;
        _display.SetActive(false);
        if (_particle != null)
            _particle.SetActive(true);
    }

    private void Clear()
    {
        if (_tween != null)
        {
            _tween.Kill();
            _tween = null;
        }

        if (_routine != null)
        {
            SingletonBehavior<MainBehavior>.Instance.StopCoroutine(_routine);
            _routine = null;
        }
    }

    private void OnDestroy()
    {
        Clear();

        _from = null;
        _to = null;

        OnFlyDone = null;

        _animatorListener.statesEnterActions.Clear();
    }

    public void StopAnimation(bool fireCallback=true)
    {
        // The callback fires before the tween and coroutine are cleared.
        if (fireCallback && OnFlyDone != null)
            OnFlyDone();
        
        Clear();
        _animator.enabled = false;
        _display.SetActive(false);
        if (_particle != null)
            _particle.SetActive(false);
    }

    public event Action OnFlyDone;

}
