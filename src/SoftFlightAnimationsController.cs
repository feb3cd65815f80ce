/*
 * Spawns a pool of flight icons and launches them all with staggered delays, counting down as each
 * one reports done. OnAnimationDone fires when the countdown reaches zero. ShowSoftFlight resets
 * the countdown, and StopAnimation with callbacks drives it to zero at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoftFlightAnimationsController
{
    private const float ANIM_FLIGHT_DURATION = 0.8f;
    private const float START_DELAY_MULTIPLIER = 2.2f;
    
    private const int MIN_ANIMATIONS_COUNT = 5;
    private const int MAX_ANIMATIONS_COUNT = 7;

    private int _currentAnimationsCount;

    public Action OnAnimationDone;

    private List<SoftFlightAnimation> _softFlightAnimations = new List<SoftFlightAnimation>();


    public void Init(GameObject animationPrefab, Transform parentTransform)
    {
        // The integer Random.Range excludes its maximum, so the pool holds 5 or 6 icons.
        int count = UnityEngine.Random.Range(MIN_ANIMATIONS_COUNT, MAX_ANIMATIONS_COUNT);

        for (int i = 0; i < count; i++)
        {
            var go = MonoBehaviour.Instantiate(animationPrefab, parentTransform);

            var animation = go.GetComponent<SoftFlightAnimation>();
            animation.gameObject.SetActive(false);

            animation.Init();

            animation.OnFlyDone += OnAnimationPartDone;
            _softFlightAnimations.Add(animation);
        }

        // The countdown is set here and again at the start of every ShowSoftFlight.
        _currentAnimationsCount = _softFlightAnimations.Count;
    }

    public void ShowSoftFlight(Transform position,
                                Transform targetPosition,
                                float curveCoeffitient,
                                Vector3 curveOffset,
                                float delay)
    {
        _currentAnimationsCount = _softFlightAnimations.Count;
        for (int i = 0; i < _softFlightAnimations.Count; i++)
        {
            var animation = _softFlightAnimations[i];
            animation.gameObject.SetActive(true);
            // Icon i waits delay * (i + 2.2). With a delay of 0.1, the first starts at 0.22 s, the
            // second at 0.32 s, and so on.
            animation.StartAnimation(position, targetPosition, curveOffset, ANIM_FLIGHT_DURATION,curveCoeffitient, delay * (i + START_DELAY_MULTIPLIER));
        }
    }

    public void StopAnimation(bool fireCallback=true)
    {
        for (int i = 0; i < _softFlightAnimations.Count; i++)
        {
            // With fireCallback each icon fires OnFlyDone when stopped, which lowers the countdown.
            _softFlightAnimations[i].StopAnimation(fireCallback);
        }
    }

    public bool IsComplete()
    {
        return _currentAnimationsCount == 0;
    }

    public void Destroy()
    {
        for (int i = 0; i < _softFlightAnimations.Count; i++)
        {
            MonoBehaviour.Destroy(_softFlightAnimations[i].gameObject);
        }
        _softFlightAnimations.Clear();

        // From here on the controller holds no list and can't be used again.
        _softFlightAnimations = null;
    }

    private void OnAnimationPartDone()
    {
        // Extra callbacks after the count reaches zero, such as a stop after completion, neither
        // push it negative nor fire OnAnimationDone again.
        if (_currentAnimationsCount <= 0)
            return;

        _currentAnimationsCount--;

        if (IsComplete() && OnAnimationDone != null)
            OnAnimationDone();
    }
}
