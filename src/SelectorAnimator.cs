/*
 * Animates a selector rectangle onto a goal rectangle in two phases. StartBefore moves the
 * selector's edge facing the goal outward until it reaches the goal's matching edge, stretching
 * the selector over both. EndAfter then pulls the other edge in to the goal's, so with both phases
 * done the horizontal offsets equal the goal's. The direction comes from comparing world x
 * positions. Each phase keeps its own coroutine, so a new call replaces only the running animation
 * of the same phase.
 */
using UnityEngine;
using System.Collections;
public class SelectorAnimator : MonoBehaviour
{
    /// <summary>
    /// Offsets change by speed * Time.deltaTime per frame, so at 2000 and 0.016 s per frame an edge
    /// moves 32.
    /// </summary>
    private const float speed = 2000;

    [SerializeField]
    private RectTransform rectTransform;
    private Coroutine _beforeCoroutine;
    private Coroutine _afterCoroutine;

    public void SetEnable(bool value)
    {
        rectTransform.gameObject.SetActive(value);
    }

    private void StartBeforeAnimation(IEnumerator animationEnumerator)
    {
        if (_beforeCoroutine != null)
            StopCoroutine(_beforeCoroutine);

        _beforeCoroutine = StartCoroutine(animationEnumerator);
    }

    private void StartAfterAnimation(IEnumerator animationEnumerator)
    {
        if (_afterCoroutine != null)
            StopCoroutine(_afterCoroutine);

        _afterCoroutine = StartCoroutine(animationEnumerator);
    }

    public void StartBefore(RectTransform goal)
    {
        if (rectTransform.position.x > goal.position.x)
        {
            StartBeforeAnimation(LeftBeforeCourotine(goal));
        }
        else
        {
            StartBeforeAnimation(RightBeforeCourotine(goal));
        }
    }
    public void EndAfter(RectTransform goal)
    {
        if (rectTransform.position.x > goal.position.x)
        {
            StartAfterAnimation(LeftAfterCourotine(goal));
        }
        else
        {
            StartAfterAnimation(RightAfterCourotine(goal));
        }
    }

    private IEnumerator RightBeforeCourotine(RectTransform goal)
    {
        while (true)
        {
            // The test comes before the step, so the edge may pass the goal for one frame and is
            // snapped back on the next. For example, moving from 0 toward 100 at 32 per frame, it
            // reaches 128 and then snaps to 100.
            if (rectTransform.offsetMax.x > goal.offsetMax.x)
            {
                rectTransform.offsetMax = new Vector2(goal.offsetMax.x, rectTransform.offsetMax.y);
                break;
            }
            rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x + Time.deltaTime * speed, rectTransform.offsetMax.y);
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator RightAfterCourotine(RectTransform goal)
    {
        while (true)
        {
            // An edge that lands exactly on the goal is not yet past it, so it takes one more step
            // and is then snapped.
            if (rectTransform.offsetMin.x > goal.offsetMin.x)
            {
                rectTransform.offsetMin = new Vector2(goal.offsetMin.x, rectTransform.offsetMin.y);
                break;
            }
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x + Time.deltaTime * speed, rectTransform.offsetMin.y);
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator LeftBeforeCourotine(RectTransform goal)
    {
        while (true)
        {
            if (rectTransform.offsetMin.x < goal.offsetMin.x)
            {
                rectTransform.offsetMin = new Vector2(goal.offsetMin.x, rectTransform.offsetMin.y);
                break;
            }
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x - Time.deltaTime * speed, rectTransform.offsetMin.y);
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator LeftAfterCourotine(RectTransform goal)
    {
        while (true)
        {
            if (rectTransform.offsetMax.x < goal.offsetMax.x)
            {
                rectTransform.offsetMax = new Vector2(goal.offsetMax.x, rectTransform.offsetMax.y);
                break;
            }
            rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x - Time.deltaTime * speed, rectTransform.offsetMax.y);
            yield return new WaitForEndOfFrame();
        }
    }
}
