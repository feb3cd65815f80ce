using UnityEngine;

/// <summary>
/// Places world objects on a UI canvas.
/// </summary>
public static class UiCanvasHelper
{
    /// <summary>
    /// The point of the canvas (in its local space) that covers a world point seen by the main
    /// camera.
    /// </summary>
    public static Vector2 WorldToCanvasPoint(RectTransform canvasRect, Vector3 worldPosition)
    {
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(worldPosition);

        // An overlay canvas maps screen points without a camera.
        var canvas = canvasRect.GetComponent<Canvas>();
        Camera uiCamera = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;

        Vector2 canvasPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPoint, uiCamera, out canvasPoint);
        return canvasPoint;
    }
}
