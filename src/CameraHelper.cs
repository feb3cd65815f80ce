using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Camera helpers for the UI and the tutorials.
/// </summary>
public class CameraHelper
{
    private const float MOVE_DURATION = 0.5f;

    /// <summary>
    /// The camera that draws the current UI canvas; null for an overlay canvas, which is what the
    /// RectTransformUtility screen-point tests expect then.
    /// </summary>
    public static Camera GetUiCamera()
    {
        Canvas canvas = WindowsManager.Instance.GetCurrentCanvas();
        if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            return null;
        }

        return canvas.worldCamera;
    }

    public void MoveCameraToPosition(Camera camera, Vector3 position, Action onFinish)
    {
        camera.transform.DOMove(position, MOVE_DURATION).OnComplete(() =>
        {
            if (onFinish != null)
            {
                onFinish();
            }
        });
    }
}
