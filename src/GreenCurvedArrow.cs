/*
 * Drives an animated curved arrow used to point at UI targets. Setup places the arrow at a world
 * position and mirrors it by local scale according to the direction string. It then resets the
 * animator's needHide flag, caches the AnimatorStateEvent, adds the offset and applies a z
 * rotation. Hide registers OnAnimationHideComplete for the "empty" state and sets needHide. When
 * that state is entered, OnHide is raised. Setup has to run before Hide, because the state event
 * component is cached in Setup.
 */
using System;
using UnityEngine;

public class GreenCurvedArrow : MonoBehaviour
{
    public const string TO_RIGHT_BOTTOM = "toRightBottom"; 
    public const string TO_RIGHT_TOP = "toRightTop"; 
    public const string TO_LEFT_TOP = "toLeftTop"; 
    public const string TO_LEFT_BOTTOM = "toLeftBottom"; 

    [SerializeField] private Animator _animator; 

    public Action OnHide; 

    /// <summary>
    /// The state event component is fetched in Setup and read by Hide.
    /// </summary>
    private AnimatorStateEvent _stateEvent;

    public RectTransform RectTransform { get; protected set; }

    /// <summary>
    /// Direction mirrors the arrow by negative local scale, set explicitly for each of the four
    /// corners.
    /// </summary>
    public virtual void Setup(Vector3 position, Vector2 offset, string direction = TO_RIGHT_BOTTOM, float rotationOffset = 0f)
    {
        RectTransform = GetComponent<RectTransform>();
        RectTransform.position = position;
        switch (direction)
        {
            case GreenCurvedArrow.TO_LEFT_BOTTOM:
                RectTransform.localScale = new Vector3(-1f, -1f, 1f); 
                break;
            case GreenCurvedArrow.TO_LEFT_TOP:
                RectTransform.localScale = new Vector3(-1f, 1f, 1f); 
                break;
            case GreenCurvedArrow.TO_RIGHT_BOTTOM:
                RectTransform.localScale = new Vector3(1f, -1f, 1f); 
                break;
            case GreenCurvedArrow.TO_RIGHT_TOP:
                RectTransform.localScale = new Vector3(1f, 1f, 1f); 
                break;
        }

        // Resetting needHide lets an arrow that was hidden earlier play its showing state again.
        _animator.SetBool("needHide", false);

        _stateEvent = GetComponent<AnimatorStateEvent>();
        SetOffset(offset);
        // rotationOffset is added to the z value passed to Quaternion.Euler, so it is in degrees.
        RectTransform.localRotation =
            Quaternion.Euler(RectTransform.localRotation.x, RectTransform.localRotation.y, RectTransform.localRotation.z + rotationOffset);
    }

    protected void SetOffset(Vector2 offset)
    {
        // The offset is added in anchored units after the world position is set, and z is forced
        // to 0.
        Vector3 newPosition = new Vector3(RectTransform.anchoredPosition3D.x + offset.x, RectTransform.anchoredPosition3D.y + offset.y, 0f);
        RectTransform.anchoredPosition3D = newPosition;
    }

    public virtual void Hide()
    {

        // The key check keeps the handler registered only once, however many times Hide is called.
        if (!_stateEvent.statesEnterActions.ContainsKey("empty"))
        {
            _stateEvent.statesEnterActions.Add("empty", OnAnimationHideComplete);
        }

        _animator.SetBool("needHide", true);
    }

    /// <summary>
    /// With no subscribers, nothing is raised.
    /// </summary>
    protected void OnAnimationHideComplete()
    {
        if (OnHide != null)
        {
            OnHide();
        }
    }
}
