/*
 * Moves a field item in world space from its current position toward a target point while scaling
 * it toward a target scale over 250 time units. When complete, it resets the item's local
 * transform and calls an optional callback once.
 */
using System;
using UnityEngine;

public class FieldItemFlyAnimation: BaseFieldAnimation
{
	public const int DURATION = 250;
	private Transform _fieldItem;
	private Vector3 _startPoint;
	private Vector3 _targetPoint;
	private Vector3 _startScale;
	private Vector3 _targetScale;

	private Action _onDone;

	public FieldItemFlyAnimation() : base()
	{}

	public void Init(Transform fieldItem, Vector3 targetPoint, Vector3 targetScale, Action onDone = null)
	{
		_onDone = onDone;
		time = 0;
		duration = DURATION;

		_fieldItem = fieldItem;
		_startPoint = _fieldItem.position;
		_startScale = _fieldItem.localScale;
	
		_targetPoint = targetPoint;
		_targetScale = targetScale;
		// Update(0) applies the start state immediately.
		Update(0);
	}

	public override void Update(int timePassed)
	{
		base.Update(timePassed);
		time += timePassed;
		var timeRatio = (float)time / duration;
		
		// Lerp clamps the ratio to 0..1, so overshooting time leaves the item at the target.
		_fieldItem.localScale = Vector3.Lerp(_startScale, _targetScale, timeRatio);
		_fieldItem.position = Vector3.Lerp(_startPoint, _targetPoint, timeRatio);

		if (IsComplete())
		{
			Cleanup();
			if (_onDone != null)
			{
				_onDone();
			}

			_onDone = null;
		}
	}

	private void Cleanup()
	{
		// Puts the item back at unit scale at its parent's origin before the callback runs.
		_fieldItem.localScale = Vector3.one;
		_fieldItem.transform.localPosition = Vector3.zero;
		_fieldItem = null;
	}
}
