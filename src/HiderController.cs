/*
 * Lets UI raycasts pass through this element wherever the point falls within Hider's highlighted
 * area.
 */
using UnityEngine;

public class HiderController : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return !Hider.Instance.IsPointInHighlightedArea(sp);
    }
}
