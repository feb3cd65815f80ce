/*
 * Animates a vertical line hit as two pooled copies of one striped object, one unrotated and one
 * turned 180 degrees, both placed at the same point. Each Update moves the top copy up and the
 * bottom copy down and flags each to die near its screen edge. Both copies are despawned once the
 * duration, the given value plus 1000, has elapsed.
 */
using UnityEngine;
using QuickPool;

public class VerticalLineHitAnimation : BaseFieldAnimation
{
	private const int EXTRA_DURATION = 1000;
	private const float TIME_PER_CELL = 68;

	private Animator _animBottom;
	private Animator _animTop;
	private FieldView _fieldView;

	public void Init(int durationValue, FieldView fieldView)
	{
		_fieldView = fieldView;

        _animBottom = PFPoolManager.Instance.Spawn("striped_anim_v").GetComponent<Animator>();
        _animBottom.transform.SetParent(SingletonBehavior<LevelScreen>.Instance.GetFieldView().animationLayer, false);
		_animBottom.transform.localRotation = Quaternion.Euler(0, 0, 0);
		_animBottom.SetBool("Die", false);
		_animBottom.SetBool("DieTop", false);

        _animTop = PFPoolManager.Instance.Spawn("striped_anim_v").GetComponent<Animator>();
        _animTop.transform.SetParent(SingletonBehavior<LevelScreen>.Instance.GetFieldView().animationLayer, false);
		_animTop.transform.localRotation = Quaternion.Euler(180, 0, 180);
		_animTop.SetBool("Die", false);
		_animTop.SetBool("DieTop", false);

		foreach (var item in _animBottom.GetComponentsInChildren<TrailRenderer>(true))
		{
			item.Clear();
		}

		foreach (var item in _animTop.GetComponentsInChildren<TrailRenderer>(true))
		{
			item.Clear();
		}

		duration = durationValue + EXTRA_DURATION;
	}

	public void SetPosition(float x, float y)
	{
		_animTop.transform.localPosition = _animBottom.transform.localPosition = new Vector3(x, y);
	}

	public void SetRotation(float rotate)
	{
		_animBottom.transform.Rotate(0, 0, rotate);
		_animTop.transform.Rotate(0, 0, rotate);
	}

	public override void Update(int timePassed)
	{
		time += timePassed;
		
		// Speed is one 1.1-unit cell per 68 time units, so 34 elapsed moves 0.55.
		var deltaMove = timePassed * 1.1f / TIME_PER_CELL;

		// Screen edges are compared in world space with a half-unit margin. The top copy keeps
		// moving after DieTop is set, while the bottom copy stops once Die is set.
		if (_animTop.transform.position.y >= _fieldView.ScreenMaxInWorldSpace.y - 0.5f)
		{
			_animTop.transform.localPosition += new Vector3(0,deltaMove);
			_animTop.SetBool("DieTop", true);
		}
		else
		{
			_animTop.transform.localPosition += new Vector3(0, deltaMove);
		}

		if (_animBottom.transform.position.y <= _fieldView.ScreenMinInWorldSpace.y + 0.5f)
		{
			_animBottom.SetBool("Die", true);
		}
		else
		{
			_animBottom.transform.localPosition += new Vector3(0, -deltaMove);
		}

		// Despawn depends only on elapsed time, not on either copy reaching its edge.
		if (IsComplete())
		{
			Cleanup();
		}
	}

	private void Cleanup()
	{
        _animTop.gameObject.Despawn();
        _animBottom.gameObject.Despawn();
	}
}
