/*
 * Gives a simpler arrow variant: Setup only positions the arrow and adds the offset. Hide
 * deactivates the object and raises OnHide straight away, without waiting for an animation.
 */
using UnityEngine;

    public class HighlightArrow : GreenCurvedArrow
    {
        public override void Setup(Vector3 position, Vector2 offset, string direction = GreenCurvedArrow.TO_RIGHT_BOTTOM, float rotationOffset = 0f)
        {
            RectTransform = GetComponent<RectTransform>();
            RectTransform.position = position;
            SetOffset(offset);
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
            OnAnimationHideComplete();
        }
    }
