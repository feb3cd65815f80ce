/*
 * Turns a multi-finger twist into rotation callbacks, polling the fingers every frame while
 * rotation is allowed. Update measures the twist and, once it reaches the threshold, fires the
 * start callback once and then the degree value on each such frame. Too few fingers or a smaller
 * twist ends the rotation. _isRotating makes start and stop fire only on transitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Lean.Touch;

public class LeanTouchRotator : MonoBehaviour
{
    private const int MIN_FINGERS_TO_ROTATION_COUNT = 1;

    public Action<float> OnValueChanged;
    public Action OnRotationStop;
    public Action OnRotationStart;

    public int RequiredFingerCount;

    private bool _isRotating;
    private bool _isRotationAllowed;
    private float _rotationTrashold = 1;

    public bool IsRotationAllowed
    {
        get { return _isRotationAllowed; }
        set { _isRotationAllowed = value; }
    }

    public float RotationTrashold
    {
        get { return _rotationTrashold; }
        set { _rotationTrashold = value; }
    }

    protected void Update()
    {
        if (!_isRotationAllowed)
            return;

        List<LeanFinger> fingers = LeanTouch.GetFingers(true, RequiredFingerCount);
        // The count must exceed one, so at least two fingers are needed; null or a single finger
        // ends any rotation in progress.
        if (fingers == null || fingers.Count <= MIN_FINGERS_TO_ROTATION_COUNT)
        {
            DispatchStopRotation();
            return;
        }
        
        float degrees = LeanGesture.GetTwistDegrees(fingers);
        // With the default threshold of 1, a 0.6 degree twist stops rotation, while -1.2 starts it
        // and reports -1.2.
        if (Math.Abs(degrees) >= _rotationTrashold)
        {
            DispatchStartRotation();
            DispatchRotation(degrees); 
        }
        else
        {
            DispatchStopRotation();
        }
    }

    #region Events

    private void DispatchStartRotation()
    {
        if (_isRotating)
            return;

        if (OnRotationStart != null)
            OnRotationStart();

        _isRotating = true;
    }

    private void DispatchStopRotation()
    {
        if (!_isRotating)
            return;

        _isRotating = false;

        if (OnRotationStop != null)
            OnRotationStop();
    }

    private void DispatchRotation(float degrees)
    {
        if (OnValueChanged != null)
            OnValueChanged(degrees);
    }

    #endregion
}
