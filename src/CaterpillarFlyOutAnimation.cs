/*
 * Flies a caterpillar view along a curve from its current spot to the bubble of a level-progress
 * condition item over 1500 time units. The constructor moves the sprite and trail to an effect
 * sorting layer and builds the curve. Update samples the curve by elapsed fraction and turns the
 * view along its path. On completion it restores the layers and returns the object to its pool.
 */
using QuickPool;
using UnityEngine;

public class CaterpillarFlyOutAnimation : BaseFieldAnimation
{
	private const string EFFECT_LAYER = "ConditionBubbleEffect";
	private const string DEFAULT_LAYER = "Default";
	private Transform _viewTransform;
	private Curve2D _curve;
	private Vector2 _lastPT;
	private SpriteRenderer _spriteRenderer;
	private TrailRenderer _trailRenderer;
	
	public CaterpillarFlyOutAnimation(Transform viewTransform, CaterpillarBrickViewState.Direction startDirection)
	{
		duration = 1500;
		_viewTransform = viewTransform;

		_spriteRenderer = viewTransform.gameObject.GetComponentInChildren<SpriteRenderer>();
		if(_spriteRenderer != null) {
			_spriteRenderer.sortingLayerName = EFFECT_LAYER;
		}

		_trailRenderer = viewTransform.gameObject.GetComponentInChildren<TrailRenderer>();
		if(_trailRenderer != null) {
			_trailRenderer.sortingLayerName = EFFECT_LAYER;
		}

		_curve = new Curve2D();

		// The first dot sits at the local origin, and its last two values depend on the start
		// direction; a direction not matched here adds no start dot.
		switch (startDirection)
		{
			case CaterpillarBrickViewState.Direction.Right:
				_curve.AddDot(0f, 0f, 12f, 0f);
				break;
			case CaterpillarBrickViewState.Direction.Up:
				_curve.AddDot(0f, 0f, 0f, 8);
				break;
			case CaterpillarBrickViewState.Direction.Left:
				_curve.AddDot(0f, 0f, -4f, 0f);
				break;
			case CaterpillarBrickViewState.Direction.Down:
				_curve.AddDot(0f, 0f, 0f, -8);
				break;
		}

		if(startDirection == CaterpillarBrickViewState.Direction.Right) {
			// Gives a y of 1.5 to 3 units with a random sign; for example, Random.value 0.4 then
			// 0.7 gives (1.5 + 0.6) * -1 = -2.1.
			float randY = (1.5f + Random.value*1.5f)*(Random.value<0.5? 1: -1);
			_curve.AddDot(0f, randY, -10f, 0f);
		}

		LevelProgressPanel levelProgressPanel = SingletonBehavior<LevelScreen>.Instance.LevelProgressPanel;

		ConditionPanelItem item = levelProgressPanel.GetItem(2);
		// The bubble's world position is converted into the parent's local space because the view
		// is moved through localPosition.
		Vector3 p = _viewTransform.parent.InverseTransformPoint(item.BubblePosition());
		_curve.AddDot(p.x,p.y, 0f, 0f);
		_curve.FinishConstruction();
		_lastPT = new Vector2(0,0);
	}

	public override void Update(int timePassed)
	{
		time += timePassed;

		float timeRatio = (float)time / duration;
		Vector2 pt = _curve.GetPointByTime(timeRatio);
		
		_viewTransform.localPosition = pt;
		
		// (-dy, dx) is the travel direction turned a quarter turn. Used as the up vector, it keeps
		// the view aligned with its path. A zero vector means no movement, so the rotation is left
		// unchanged.
		Vector3 axis = new Vector3(_lastPT.y - pt.y, pt.x - _lastPT.x, 0f);
		if(axis != Vector3.zero) _viewTransform.localRotation = Quaternion.LookRotation(Vector3.forward, axis);
	
		_lastPT = pt;
		if(IsComplete()) Dispose();
	}

	void Dispose() {
		if(_trailRenderer != null) {
			_trailRenderer.sortingLayerName = DEFAULT_LAYER;
		}
		if(_spriteRenderer != null) {
			_spriteRenderer.sortingLayerName = DEFAULT_LAYER;
		}
		_viewTransform.gameObject.Despawn();
		_viewTransform = null;
		_curve = null;
	}
}
