/*
 * Represents one clickable carousel entry: it shows a texture in its child RawImage, asks its
 * CarouselControl to make it the active image when clicked while the control is interactable, and
 * moves, scales and tints itself on request.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CarouselImage : MonoBehaviour, IPointerClickHandler
{
    private const float TWEEN_DURATION = 0.4f;
    private RawImage _image;
    private RectTransform _rt;
    public CarouselControl parent;

    void Awake()
    {
        // Load and TransformTo rely on these cached references, so they need Awake to have run
        // first.
        _image = GetComponentInChildren<RawImage>();
        _rt = GetComponent<RectTransform>();
    }

    public void Load(Texture2D tex)
    {
        _image.texture = tex;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (parent.IsInteractable)
        {
            parent.SetActiveImage(this);
        }
    }

    /// <summary>
    /// Values are applied instantly, not tweened, and onDone runs synchronously before returning.
    /// </summary>
    public void TransformTo(Vector3 localScale, Vector3 localPosition, Color color,
        Action onDone = null)
    {
        _rt.localScale = localScale;
        _rt.localPosition = localPosition;
        _image.color = color;
        
        if (onDone != null) onDone();
    }

    public void Hide()
    {
        // Fades only the RawImage over TWEEN_DURATION using DOTween; the frame Image and transform
        // stay unchanged.
        _image.DOColor(ColorConst.TRANSPARENT, TWEEN_DURATION);
    }

    public void Clear()
    {
        _image = null;
        _rt = null;
        parent = null;
    }
}
