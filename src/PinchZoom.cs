/*
 * Lets a UI element be dragged, and zoomed by two-finger pinch or the scroll wheel, with its scale
 * kept between the starting scale and maxZoom times that scale. Update reads the touch count each
 * frame. Two touches run the pinch zoom. Fewer touches clear the pinch state and move the pivot to
 * follow any drag since the last scale change, so the next zoom is centred on the new spot. OnDrag
 * moves the element by the pointer delta unless a pinch is in progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PinchZoom : MonoBehaviour, IScrollHandler, IDragHandler
{
    Vector3 initialScale;
    float _initialWidth;
    float _initialHeight;
    RectTransform _rectTransfrom;
    bool isDragging;
    bool isPinchZooming;
    float lastAnchoredLeft;
    float lastAnchoredTop;

    [SerializeField] float zoomSpeed = 0.1f;
    [SerializeField] float maxZoom = 2f;
    

    Vector2 lastTouch1Position;
    Vector2 lastTouch2Position;

    void Start()
    {
        initialScale = transform.localScale;
        _rectTransfrom = GetComponent<RectTransform>();
    }

    public void ResetScale ()
    {
        // Only the scale is restored; pivot and position keep their current values.
        _rectTransfrom.localScale = initialScale;
    }

    void Update()
    {
        // The rect size is taken on the first frame it is non-zero, and SetPivot does nothing
        // until then.
        if (_initialHeight == 0 || _initialWidth == 0)
        {
            _initialWidth = _rectTransfrom.rect.width;
            _initialHeight = _rectTransfrom.rect.height; 
        }

        if(Input.touchCount == 0)
        {
            isDragging = false;
            isPinchZooming = false;

            // Zero positions mark that no pinch is running, so the next two-finger frame starts a
            // fresh baseline.
            lastTouch1Position = Vector2.zero ;
            lastTouch2Position = Vector2.zero;
            SetPivot();
        }
        

        if (Input.touchCount == 1)
        {
            isDragging = true;
            isPinchZooming = false;

            lastTouch1Position = Vector2.zero;
            lastTouch2Position = Vector2.zero;
            SetPivot();
        }

        if (Input.touchCount == 2)
        {
            isDragging = false;
            isPinchZooming = true;

            Zoom();
        }
    }

    // Code that assigns a pivot to the image to imitate a zoom on a fixed point
    void SetPivot()
    {
        if (_initialHeight == 0 || _initialWidth == 0)
            return;
        float pivotX = _rectTransfrom.pivot.x;
        float pivotY = _rectTransfrom.pivot.y;

        float oldLeft = lastAnchoredLeft;
        float newLeft = _rectTransfrom.anchoredPosition.x;
        float oldTop = lastAnchoredTop;
        float newTop = _rectTransfrom.anchoredPosition.y;

        float scale = _rectTransfrom.localScale.x;

        // If the element has not moved since the last scale or pivot change, the pivot stays as it
        // is.
        if (oldLeft == newLeft && oldTop == newTop)
        {
            return;
        }

        // The pivot moves by the dragged distance in units of the scaled size: width 400, scale 2
        // and a 100-unit move right (oldLeft 0, newLeft 100) give pivotX 0.5 - 100/800 = 0.375.
        float newPivotX = pivotX + (oldLeft - newLeft) / (scale * _initialWidth);
        float newPivotY = pivotY + (oldTop - newTop) / (scale * _initialHeight);

        Vector2 newPivot = _rectTransfrom.pivot;
        newPivot.x = newPivotX;
        newPivot.y = newPivotY;

        _rectTransfrom.pivot = newPivot;

        lastAnchoredLeft = newLeft;
        lastAnchoredTop = newTop;
    }

    void Zoom()
    {
        Vector2 touch1Position = Input.GetTouch(0).position;
        Vector2 touch2Position = Input.GetTouch(1).position;

        // The first pinch frame only records the touches, so every delta is measured between two
        // real frames.
        if (lastTouch1Position == Vector2.zero && lastTouch2Position == Vector2.zero)
        {
            lastTouch1Position = touch1Position;
            lastTouch2Position = touch2Position;
            return;
        }
        //Compute Delta Touch
        float oldTouchDistance = Vector2.Distance(lastTouch2Position, lastTouch1Position);
        float currentTouchDistance = Vector2.Distance(touch1Position, touch2Position);

        // The relative change in finger distance becomes the scale step: fingers going from 200 to
        // 220 pixels apart add 0.1 to each axis.
        float deltaTouch = (currentTouchDistance - oldTouchDistance) / (oldTouchDistance);

        lastTouch1Position = touch1Position;
        lastTouch2Position = touch2Position;

        AddDeltaScale(deltaTouch);
    }

    void AddDeltaScale(float deltaScroll)
    {
        //Add to scale
        Vector3 addedScale = Vector3.one * deltaScroll;
        Vector3 desiredScale = transform.localScale + addedScale;
        desiredScale = ClampDesiredScale(desiredScale);
        transform.localScale = desiredScale;

        // Storing the anchored position after scaling makes the next SetPivot do nothing unless
        // the element is dragged in between.
        lastAnchoredLeft = _rectTransfrom.anchoredPosition.x;
        lastAnchoredTop = _rectTransfrom.anchoredPosition.y;

    }

    Vector3 ClampDesiredScale(Vector3 desiredScale)
    {
        //Don't be smaller than initial
        desiredScale = Vector3.Max(initialScale, desiredScale);
        //Don't be larger than max
        desiredScale = Vector3.Min(initialScale * maxZoom, desiredScale);

        return desiredScale;
    }

    //Scroll
    public void OnScroll(PointerEventData eventData)
    {
        // One scroll notch (delta 1) at zoomSpeed 0.1 adds 0.1 to the scale.
        AddDeltaScale(eventData.scrollDelta.y * zoomSpeed);
    }

    // Drag
    public void OnDrag(PointerEventData eventData)
    {
        if (!isPinchZooming)
            SetPosition(eventData);
    }

    void SetPosition(PointerEventData eventData)
    {
        // The pointer's screen delta is added directly to the world position.
        _rectTransfrom.position = new Vector2(_rectTransfrom.position.x + eventData.delta.x, _rectTransfrom.position.y + eventData.delta.y);
    }
}
