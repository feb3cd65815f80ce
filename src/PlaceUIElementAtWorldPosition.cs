/*
 * Keeps this UI element over a world point: targetTransform's position plus offset is projected by
 * Camera.main to viewport coordinates, scaled by the canvas size and shifted by half of it so the
 * canvas centre maps to zero. On a 1920x1080 canvas, viewport (0.75, 0.5) gives (480, 0).
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class PlaceUIElementAtWorldPosition : MonoBehaviour
{
	public Transform targetTransform;
	public Vector3 offset;

	private RectTransform _rectTransform;
	private Vector2 _uiOffset;
	private Canvas _canvas;
	private RectTransform _canvasRectTr;

	private bool _isInited;

	private void Init()
	{
		if ( _rectTransform != null)
		{
			return;
		}

		_rectTransform = GetComponent<RectTransform>();

		_canvas = WindowsManager.Instance.GetCurrentCanvas();
		_canvasRectTr = _canvas.GetComponent<RectTransform>();
		_uiOffset = new Vector2(_canvasRectTr.sizeDelta.x/2f, _canvasRectTr.sizeDelta.y/2f);
	}

	public void SetPosition()
	{
		Init();

		if (targetTransform == null)
		{
            return;
		}

		if (_rectTransform == null)
		{
			return;
		}

        _rectTransform.localPosition = GetUiPosition();
	}

	/// <summary>
	/// Needs Init to have run, as SetPosition does first.
	/// </summary>
	public Vector2 GetUiPosition()
	{
		Vector3 objectPos = targetTransform.position;
		objectPos += offset;

		Vector2 viewport = Camera.main.WorldToViewportPoint(objectPos);
		Vector2 uiViewport = new Vector2(viewport.x * _canvasRectTr.sizeDelta.x,
										viewport.y * _canvasRectTr.sizeDelta.y);

		return uiViewport - _uiOffset;
	}
}
