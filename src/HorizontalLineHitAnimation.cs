/*
 * Plays a striped line strike as two pooled effect halves. They start at one point and slide apart
 * along the parent's x axis, and each stops and switches its animator to Die near a screen edge.
 * Init spawns and resets both halves and sets the length to the given value plus 1000. SetPosition
 * and SetRotation place the halves, and both are despawned once complete.
 */
using QuickPool;
using UnityEngine;

public class HorizontalLineHitAnimation : BaseFieldAnimation
{
	private const int EXTRA_DURATION = 1000;
	private const float TIME_PER_CELL = 40f;

	private Animator _animLeft;
	private Animator _animRight;
	private FieldView _fieldView;

	public HorizontalLineHitAnimation() : base()
	{}

	public void Init(int durationValue, FieldView fieldView)
	{
		_fieldView = fieldView;
		_animLeft = PFPoolManager.Instance.Spawn("striped_anim_h", false).GetComponent<Animator>();
		_animLeft.transform.SetParent (SingletonBehavior<LevelScreen>.Instance.GetFieldView().animationLayer, false);
		// Turning 180° about both x and z mirrors the shared prefab, so this half faces the
		// opposite way from the right half.
		_animLeft.transform.localRotation = Quaternion.Euler(180,0,180);
		
		_animRight = PFPoolManager.Instance.Spawn("striped_anim_h", false).GetComponent<Animator>();
		_animRight.transform.SetParent (SingletonBehavior<LevelScreen>.Instance.GetFieldView().animationLayer, false);
		_animRight.transform.localRotation = Quaternion.Euler(0,0,0);

		// Clearing trails stops a reused pooled instance from drawing a streak from where it was
		// last used.
		foreach (var trailRenderer in _animLeft.GetComponentsInChildren<TrailRenderer>(true))
		{
			trailRenderer.Clear();
		}

		foreach (var trailRenderer in _animRight.GetComponentsInChildren<TrailRenderer>(true))
		{
			trailRenderer.Clear();
		}
		_animLeft.SetBool("Die", false);
		_animRight.SetBool("Die", false);
		duration = durationValue + EXTRA_DURATION;
	}

	public void SetPosition(float x, float y)
	{
		Transform transformLeft = _animLeft.transform;
		Vector3 vector3 = new Vector3(x, y);
		_animRight.transform.localPosition = vector3;
		transformLeft.localPosition = vector3;
	}

	public void SetRotation(float rotate)
	{
		// The rotation adds to each half's base orientation, while movement in Update still
		// follows the parent's local x axis.
		_animLeft.transform.Rotate(0, 0, rotate);
		_animRight.transform.Rotate(0, 0, rotate);
	}

	public override void Update(int timePassed)
	{
		time += timePassed;
		// The speed is one 1.1-unit cell per 40 time units; a 16-unit step moves 0.44.
		var dx = timePassed * 1.1f / TIME_PER_CELL;

		// Edges are compared in world space with a 0.5 margin, while the step is applied in local
		// space.
		if (_animRight.transform.position.x >= _fieldView.ScreenMaxInWorldSpace.x-0.5f)
		{
			_animRight.SetBool("Die", true);
		}
		else
		{
			_animRight.transform.localPosition += new Vector3(dx, 0);
		}
		
		if (_animLeft.transform.position.x <= _fieldView.ScreenMinInWorldSpace.x+0.5f)
		{
			_animLeft.SetBool("Die", true);
		}
		else
		{
			_animLeft.transform.localPosition += new Vector3(-dx, 0);
		}

		if (IsComplete())
		{
			Cleanup();
		}
	}

	private void Cleanup()
	{
		_animRight.gameObject.Despawn();
		_animLeft.gameObject.Despawn();
	}
}
