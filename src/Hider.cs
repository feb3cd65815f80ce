/*
 * Draws an overlay on the current canvas and places highlight mask shapes over chosen targets
 * inside it, or shows a plain overlay with no masks. Each public Highlight call records the shape
 * in _maskType and then goes through a private Show overload. Show creates the masked background
 * once and places one mask per target under it. MaskPrefab reads _maskType, so the shape must be
 * set before any mask is made. Masks pile up across calls until Close destroys both backgrounds
 * and every mask, and IsPointInHighlightedArea lets input code test a screen point against them.
 */
using System.Collections.Generic;
using UnityEngine;

public class Hider
{
	#region fields and properties

    // ReSharper disable once InconsistentNaming
	private RectTransform _backgroundMasked;
    // ReSharper disable once InconsistentNaming
    private RectTransform _backgroundSimple;
	/// <summary>
	/// Every mask made since the last Close, in creation order; its Count also sets each new mask's
	/// depth.
	/// </summary>
	private readonly List<RectTransform> _masks = new List<RectTransform>();

    // ReSharper disable once InconsistentNaming
    private readonly RectTransform _backgroundMaskedPrefab;
    // ReSharper disable once InconsistentNaming
    private readonly RectTransform _backgroundSimplePrefab;

    // ReSharper disable once InconsistentNaming
    private readonly RectTransform _roundedRectangleMaskPrefab;
    private readonly RectTransform _rectangleMaskPrefab;
    private readonly RectTransform _circleMaskPrefab;

	/// <summary>
	/// Chooses which of the three loaded prefabs MaskPrefab returns.
	/// </summary>
	public enum MaskType
	{
		RoundedRectangle,
		Circle,
		Rectangle
	}

	/// <summary>
	/// Set by each Highlight call just before Show and read by MaskPrefab when the mask is
	/// instantiated; it keeps its last value between calls.
	/// </summary>
	private MaskType _maskType;

	#endregion

	#region singleton

	/// <summary>
	/// Private, so the only instance comes from Instance; the five prefabs are loaded once here
	/// from Resources by name, and a missing asset leaves its field null.
	/// </summary>
	private Hider()
	{
		_backgroundMaskedPrefab = Resources.Load<RectTransform>("UiHiderMasked");
		_backgroundSimplePrefab = Resources.Load<RectTransform>("UiHiderSimple");

		_roundedRectangleMaskPrefab = Resources.Load<RectTransform>("UiMask_RoundedRectangle");
		_rectangleMaskPrefab = Resources.Load<RectTransform>("UiMask_Rectangle");
		_circleMaskPrefab = Resources.Load<RectTransform>("UiMask_Circle");
	}

    private static Hider _instance;

    /// <summary>
    /// Created on first access with no locking; the Resources and Instantiate calls it leads to are
    /// main-thread Unity APIs.
    /// </summary>
    public static Hider Instance { get { return _instance ?? (_instance = new Hider()); } }

    #endregion

	#region HighlightCircle

	public void HighlightCircle(RectTransform uiTarget)
	{
		HighlightCircle(uiTarget, Vector2.one);
	}

	public void HighlightCircle(RectTransform uiTarget, Vector2 multiplier)
	{
		_maskType = MaskType.Circle;
		Show(uiTarget, multiplier);
	}

	public void HighlightCircle(WorldMaskData data)
	{
		HighlightCircle(data, Vector2.one);
	}

	public void HighlightCircle(WorldMaskData data, Vector2 multiplier)
	{
		_maskType = MaskType.Circle;
		Show(data, multiplier);
	}

	public void HighlightCircle(RectMaskData data)
	{
		HighlightCircle(data, Vector2.one);
	}

	public void HighlightCircle(RectMaskData data, Vector2 multiplier)
	{
		_maskType = MaskType.Circle;
		Show(data, multiplier);
	}

	public void HighlightCircle(IEnumerable<RectTransform> uiTargets)
	{
		HighlightCircle(uiTargets, Vector2.one);
	}

	public void HighlightCircle(IEnumerable<RectTransform> uiTargets, Vector2 multiplier)
	{
		_maskType = MaskType.Circle;
		Show(uiTargets, multiplier);
	}

	public void HighlightCircle(IEnumerable<RectMaskData> uiTargets)
	{
		HighlightCircle(uiTargets, Vector2.one);
	}

	public void HighlightCircle(IEnumerable<RectMaskData> uiTargets, Vector2 multiplier)
	{
		_maskType = MaskType.Circle;
		Show(uiTargets, multiplier);
	}
	#endregion

	#region HighlightRectangle

	public void HighlightRectangle(RectTransform uiTarget)
	{
		HighlightRectangle(uiTarget, Vector2.one);
	}

	public void HighlightRectangle(RectTransform uiTarget, Vector2 multiplier)
	{
		_maskType = MaskType.Rectangle;
		Show(uiTarget, multiplier);
	}

	public void HighlightRectangle(WorldMaskData data)
	{
		HighlightRectangle(data, Vector2.one);
	}

	public void HighlightRectangle(WorldMaskData data, Vector2 multiplier)
	{
		_maskType = MaskType.Rectangle;
		Show(data, multiplier);
	}

	public void HighlightRectangle(RectMaskData data)
	{
		HighlightRectangle(data, Vector2.one);
	}

	public void HighlightRectangle(RectMaskData data, Vector2 multiplier)
	{
		_maskType = MaskType.Rectangle;
		Show(data, multiplier);
	}

	public void HighlightRectangle(IEnumerable<RectTransform> uiTargets)
	{
		HighlightRectangle(uiTargets, Vector2.one);
	}

	public void HighlightRectangle(IEnumerable<RectTransform> uiTargets, Vector2 multiplier)
	{
		_maskType = MaskType.Rectangle;
		Show(uiTargets, multiplier);
	}

	public void HighlightRectangle(IEnumerable<RectMaskData> uiTargets)
	{
		HighlightRectangle(uiTargets, Vector2.one);
	}

	public void HighlightRectangle(IEnumerable<RectMaskData> uiTargets, Vector2 multiplier)
	{
		_maskType = MaskType.Rectangle;
		Show(uiTargets, multiplier);
	}
	#endregion

	#region HighlightRoundedRectangle

	public void HighlightRoundedRectangle(RectTransform uiTarget)
	{
		HighlightRoundedRectangle(uiTarget, Vector2.one);
	}

	public void HighlightRoundedRectangle(RectTransform uiTarget, Vector2 multiplier)
	{
		_maskType = MaskType.RoundedRectangle;
		Show(uiTarget, multiplier);
	}

	public void HighlightRoundedRectangle(WorldMaskData data)
	{
		HighlightRoundedRectangle(data, Vector2.one);
	}

	public void HighlightRoundedRectangle(WorldMaskData data, Vector2 multiplier)
	{
		_maskType = MaskType.RoundedRectangle;
		Show(data, multiplier);
	}

	public void HighlightRoundedRectangleWithOffset(WorldMaskData data, Vector2 multiplier, Vector2 offset)
	{
		_maskType = MaskType.RoundedRectangle;
		ShowWithOffset(data, multiplier, offset);
	}

	public void HighlightRoundedRectangle(RectMaskData data)
	{
		HighlightRoundedRectangle(data, Vector2.one);
	}

	public void HighlightRoundedRectangle(RectMaskData data, Vector2 multiplier)
	{
		_maskType = MaskType.RoundedRectangle;
		Show(data, multiplier);
	}

	public void HighlightRoundedRectangle(IEnumerable<RectTransform> uiTargets)
	{
		HighlightRoundedRectangle(uiTargets, Vector2.one);
	}

	public void HighlightRoundedRectangle(IEnumerable<RectTransform> uiTargets, Vector2 multiplier)
	{
		_maskType = MaskType.RoundedRectangle;
		Show(uiTargets, multiplier);
	}

	public void HighlightRoundedRectangle(IEnumerable<RectMaskData> uiTargets)
	{
		HighlightRoundedRectangle(uiTargets, Vector2.one);
	}

	public void HighlightRoundedRectangle(IEnumerable<RectMaskData> uiTargets, Vector2 multiplier)
	{
		_maskType = MaskType.RoundedRectangle;
		Show(uiTargets, multiplier);
	}
	#endregion

	#region show/hide hider

	/// <summary>
	/// True while the masked overlay exists; Close sets it back to null.
	/// </summary>
	public bool IsMaskedVisible
	{
		get 
		{ 
			return _backgroundMasked != null;
		}
	}

	/// <summary>
	/// Refers only to the plain overlay from ShowHider, not to the masked one.
	/// </summary>
	public bool IsVisible
	{
		get 
		{
			return _backgroundSimple != null; 
		}
	}

	/// <summary>
	/// A null canvas falls back to WindowsManager's current canvas; a second call while the plain
	/// overlay exists does nothing, even with a different canvas.
	/// </summary>
	public void ShowHider(Canvas targetCanvas = null)
	{
		CreateSimpleBackground(targetCanvas);
	}

	private void Show(RectTransform uiTarget, Vector2 multiplier)
	{
		CreateMaskedBackground();

		// A null target still leaves the masked background up, only without a mask.
		if (uiTarget == null)
		{
            return;
		}

		CreateMask(uiTarget, multiplier);
	}

	private void Show(WorldMaskData data, Vector2 multiplier)
	{
		CreateMaskedBackground();
		CreateMask(data, multiplier);
	}

	private void ShowWithOffset(WorldMaskData data, Vector2 multiplier, Vector2 offset)
	{
		CreateMaskedBackground();
		CreateMaskWithOffset(data, multiplier, offset);
	}

	private void Show(RectMaskData data, Vector2 multiplier)
	{
		CreateMaskedBackground();
		CreateMask(data, multiplier);
	}

	/// <summary>
	/// Each target adds a further mask to those already present; an empty sequence shows the
	/// background alone.
	/// </summary>
	private void Show(IEnumerable<RectTransform> uiTargets, Vector2 multiplier)
	{
		CreateMaskedBackground();

		foreach (var target in uiTargets)
		{
			CreateMask(target, multiplier);
		}
	}

	private void Show(IEnumerable<RectMaskData> uiTargets, Vector2 multiplier)
	{
		CreateMaskedBackground();

		foreach (var data in uiTargets)
		{
			CreateMask(data, multiplier);
		}
	}

	private void CreateSimpleBackground(Canvas targetCanvas = null)
	{
		if (_backgroundSimple != null)
		{
			return;
		}

        Debug.Log("Hider is up!");

		if (targetCanvas == null)
		{
			targetCanvas = WindowsManager.Instance.GetCurrentCanvas();
		}

		_backgroundSimple = Object.Instantiate(_backgroundSimplePrefab).GetComponent<RectTransform>();
		_backgroundSimple.transform.SetParent(targetCanvas.transform, false);
        _backgroundSimple.SetAsLastSibling();
	}

	/// <summary>
	/// Reused while it exists, so successive Highlight calls before Close add masks to one
	/// background; it goes on the current canvas and is made the last sibling so it draws above
	/// that canvas's other children.
	/// </summary>
	private void CreateMaskedBackground()
	{
		if (_backgroundMasked != null)
		{
			return;
		}

        Debug.Log("Hider is up!");

		_backgroundMasked = Object.Instantiate(_backgroundMaskedPrefab).GetComponent<RectTransform>();
		_backgroundMasked.transform.SetParent(WindowsManager.Instance.GetCurrentCanvas().transform, false);
		_backgroundMasked.SetAsLastSibling();
	}

	/// <summary>
	/// The target's world position and sizeDelta are copied into a WorldMaskData; sizeDelta equals
	/// the rect's real size only when its anchors meet at one point.
	/// </summary>
	private void CreateMask(RectTransform target, Vector2 multiplier)
	{
		var data = new WorldMaskData()
		{
			worldPosition = target.position,
			size = target.sizeDelta
		};

		CreateMask(data, multiplier);
	}

	private void CreateMask(RectMaskData data, Vector2 multiplier)
	{
		var mask = CreateMaskObject(data.size, multiplier);
		// rectPosition is taken as anchored x and y inside the background; z comes from the mask
		// count after CreateMaskObject added this mask, so the first mask sits at -1.1, the second
		// at -1.2, and so on.
		mask.anchoredPosition3D = new Vector3(data.rectPosition.x, data.rectPosition.y, (-_masks.Count/10f) - 1);
	}

	private void CreateMask(WorldMaskData data, Vector2 multiplier)
	{
		var mask = CreateMaskObject(data.size, multiplier);
        // Setting the world position first lets Unity work out the anchored x and y in the
        // background's space; the next line keeps those and replaces only z.
        mask.position = data.worldPosition;
        mask.anchoredPosition3D = new Vector3(mask.anchoredPosition3D.x, mask.anchoredPosition3D.y, (-_masks.Count / 10f) - 1);
	}

	private void CreateMaskWithOffset(WorldMaskData data, Vector2 multiplier, Vector2 offset)
	{
		var mask = CreateMaskObject(data.size, multiplier);
        mask.position = data.worldPosition;
        // The offset is added in the background's anchored units, after the world placement, not
        // in world units.
        mask.anchoredPosition3D = new Vector3(mask.anchoredPosition3D.x + offset.x, mask.anchoredPosition3D.y + offset.y, (-_masks.Count / 10f) - 1);
	}

	/// <summary>
	/// Depends on _maskType, so callers set the shape before any mask is created.
	/// </summary>
	private RectTransform MaskPrefab
	{
		get
		{
			switch (_maskType)
			{
				case MaskType.RoundedRectangle:
					return _roundedRectangleMaskPrefab;
				case MaskType.Circle:
					return _circleMaskPrefab;
				case MaskType.Rectangle:
					return _rectangleMaskPrefab;
			}

			return null;
		}
	}

	/// <summary>
	/// Needs _backgroundMasked to exist, which every Show overload ensures by calling
	/// CreateMaskedBackground first. Size is scaled per axis: size (100, 50) with multiplier (1.2,
	/// 2) becomes (120, 100).
	/// </summary>
	RectTransform CreateMaskObject(Vector2 size, Vector2 multiplier)
	{
		var mask = Object.Instantiate(MaskPrefab);
		mask.transform.SetParent(_backgroundMasked.transform, false);

		size.x *= multiplier.x;
		size.y *= multiplier.y;

		mask.sizeDelta = size;
        _masks.Add(mask);

        return mask;
	}

	public void Close()
	{
		// The gameObject check guards against a background already destroyed elsewhere, which
		// Unity's overloaded null test reports as null.
		if (_backgroundMasked != null && _backgroundMasked.gameObject != null)
		{
			Object.Destroy(_backgroundMasked.gameObject);
			_backgroundMasked = null;
		}

		if (_backgroundSimple != null && _backgroundSimple.gameObject != null)
		{
			Object.Destroy(_backgroundSimple.gameObject);
			_backgroundSimple = null;
		}

		// Masks are children of the masked background and would go with it, but each is still
		// destroyed directly; ones already destroyed compare equal to null and are skipped.
		for (var i = 0; i < _masks.Count; i++)
		{
			if (_masks[i] == null || _masks[i].gameObject == null)
			{
				continue;
			}

			Object.Destroy(_masks[i].gameObject);
		}

		// Clearing the list restarts depth numbering at -1.1 and stops IsPointInHighlightedArea
		// from seeing destroyed masks.
		_masks.Clear();
	}

    #endregion

    /// <summary>
    /// Tests each mask's rectangle with the UI camera, whatever its shape, so a circle mask counts
    /// its corners as inside; with no masks it returns false.
    /// </summary>
    public bool IsPointInHighlightedArea(Vector2 screenPoint)
    {
        foreach (var mask in _masks)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(mask, screenPoint, CameraHelper.GetUiCamera()))
            {
                return true;
            }
        }

        return false;
    }
}

/// <summary>
/// Size plus a position in the masked background's anchored coordinates.
/// </summary>
public class RectMaskData
{
	public Vector2 size;
	public Vector2 rectPosition;
}

/// <summary>
/// Size plus a world position, converted to the background's space when the mask is placed.
/// </summary>
public class WorldMaskData
{
	public Vector2 size;
	public Vector3 worldPosition;
}
