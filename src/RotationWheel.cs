/*
 * Turns a dial: horizontal drag inside _controlArea, or deltas from the OnLeanRotation callbacks,
 * change _value, which SetValue applies as a z rotation of _rotationObject in degrees and reports
 * through ValueChanged. When input stops, the value is tweened to the nearest multiple of
 * SNAP_ANGLE_DEG, with SnapValueChanged announcing the target at the start, and the selector shine
 * then fades in. Each value change refades the child images by their distance from the shine.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RotationWheel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public const float SNAP_ANGLE_DEG = 12f;
	private const float SNAP_SECONDS = 0.3f;
	private const float SHINE_SECONDS = 0.2f;

	[Header("System Bindings")]
	[SerializeField]
	private RectTransform _controlArea;

	[SerializeField]
	private RectTransform _rotationObject;

	[SerializeField]
	private Image _selectorShine;

	[Header("Params: usability")]
	[SerializeField]
	private bool _useSnapping = true;

	[SerializeField]
	[Range(0, 1)]
	private float _sensitivity = 0.07f;

	[Header("Params: alpha fadeout")]
	[SerializeField]
	[Range(0, 5)]
	private float _childAlphaBase = 1.2f;

	[SerializeField]
	[Range(0, 2e-05f)]
	private float _childAlphaDistCoeff = 5e-06f;

	[SerializeField]
	[Range(-5, 5)]
	private float _childAlphaOffsetX = -2.5f;

	private Transform _transform;

	private bool _isDragging;

	private Vector2 _prevMousePos;

	private Tween _snapTween;

	private Tween _shineTween;

	private Image[] _rotationObjectChildren;

	private float _value;

	public event System.Action<float> ValueChanged;

	public event System.Action<float> SnapValueChanged;

	public float Value { get { return _value; } set { SetValue(value); } }

	private void Start()
	{
		_transform = transform;
		_rotationObjectChildren = _rotationObject.GetComponentsInChildren<Image>();
		UpdateChildrenVisibility();
	}

	public void OnLeanRotationStart()
	{
		ResetView();
	}

	public void OnLeanRotationStop()
	{
		TrySnapCurrentValue();
	}

	public void OnLeanRotationChanged(float delta)
	{
		// Drag input has priority, so Lean deltas are ignored while a drag is active.
		if (_isDragging) return;
		SetValue(_value + delta);
	}

	private void OnEnable()
	{
		if (_rotationObject == null)
		{
			return;
		}

		// OnEnable runs before Start on first activation, so the children may not be cached yet.
		if (_rotationObjectChildren == null)
		{
			_rotationObjectChildren = _rotationObject.GetComponentsInChildren<Image>();
		}
		UpdateChildrenVisibility();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// A drag that starts outside the control area leaves _isDragging false, so OnDrag changes
		// nothing for it.
		if (RectTransformUtility.RectangleContainsScreenPoint(_controlArea, eventData.position, eventData.enterEventCamera))
		{
			_isDragging = true;
			_prevMousePos = eventData.position;
			ResetView();
		}
	}

	private void ResetView()
	{
		_selectorShine.color = ColorConst.TRANSPARENT;
		_selectorShine.gameObject.SetActive(false);

		TryKillTweens();
	}

	public void OnDrag(PointerEventData eventData)
	{
		var inputPos = eventData.position;
		// A zero previous position is the no-previous-sample marker that OnEndDrag sets.
		if (_isDragging && _prevMousePos != Vector2.zero)
		{
			var deltaPos = Vector2.Distance(_prevMousePos, inputPos);
			var tanAngle = Mathf.Atan2(inputPos.y - _prevMousePos.y, inputPos.x - _prevMousePos.x);
			// cos(atan2(dy, dx)) times the distance is just dx, so only horizontal movement
			// counts: from (100, 200) to (130, 240) the distance is 50, dx is 30, and with
			// sensitivity 0.07 the value grows by 2.1.
			var deltaValue = Mathf.Cos(tanAngle) * deltaPos * _sensitivity;
			SetValue(_value + deltaValue);
		}
		_prevMousePos = inputPos;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		_isDragging = false;
		_prevMousePos = Vector2.zero;
		TrySnapCurrentValue();
	}

	private void TrySnapCurrentValue()
	{
		if (_useSnapping)
		{
			// Rounds to the nearest 12 degrees: 17 gives 12, 19 gives 24. With snapping off, the
			// value stays where input left it.
			var snapValue = Mathf.Round(_value / SNAP_ANGLE_DEG) * SNAP_ANGLE_DEG;
			SnapValueChanged?.Invoke(snapValue);
			// The tween drives _value through SetValue, so the rotation, child alphas and
			// ValueChanged all update on each tween step.
			_snapTween = DOTween.To(GetValue, SetValue, snapValue, SNAP_SECONDS);
			_snapTween.OnComplete(OnSnapDone);
		}
	}

	public void ForceAnimationComplete()
	{
		if (_snapTween != null)
		{
			_snapTween.Complete();
			_snapTween = null;
		}
	}

	private void OnSnapDone()
	{
		_shineTween = _selectorShine.DOColor(Color.white, SHINE_SECONDS);
		_shineTween.OnComplete(OnShineDone);
		_selectorShine.gameObject.SetActive(true);
		_snapTween = null;
	}

	private void OnShineDone()
	{
		_shineTween = null;
	}

	private void TryKillTweens()
	{
		if (_snapTween != null && !_snapTween.IsComplete())
		{
			// Kill(false) stops without jumping to the end, so the value stays wherever the
			// interrupted snap left it.
			_snapTween.Kill(false);
			_snapTween = null;
		}

		if (_shineTween != null && !_shineTween.IsComplete())
		{
			_shineTween.Kill(false);
			_shineTween = null;
		}
	}

	private float GetValue()
	{
		return _value;
	}

	private void SetValue(float value)
	{
		// Equal values return early, so ValueChanged fires only on real changes.
		if (_value == value) return;
		_value = value;
		_rotationObject.localRotation = Quaternion.Euler(0, 0, _value);
		UpdateChildrenVisibility();
		ValueChanged?.Invoke(_value);
	}

	private void UpdateChildrenVisibility()
	{
		var shineCenter = _selectorShine.transform.localPosition;
		foreach (var child in _rotationObjectChildren)
		{
			var childCenterRelativeShine = _selectorShine.transform.InverseTransformPoint(child.transform.position);
			var sqrDistBetweenCenters = Vector3.SqrMagnitude(shineCenter - childCenterRelativeShine);

			// Alpha falls linearly with squared distance and is clamped to 0..1; with the defaults
			// 1.2 and 5e-6, a squared distance of 40000 gives 1.0 and 240000 or more gives 0.
			var alpha = _childAlphaBase - _childAlphaDistCoeff * sqrDistBetweenCenters;
			if (alpha < 0)
				alpha = 0;
			else if (alpha > 1)
				alpha = 1;

			// Images at zero alpha are disabled as well.
			child.enabled = alpha > 0;
			child.color = new Color(1, 1, 1, alpha);
		}
	}
}
