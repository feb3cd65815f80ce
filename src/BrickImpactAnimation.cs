/*
 * Drives a brick's bounce after a hit: each impact adds velocity to a spring processor, each
 * Update moves the brick by the processor's offset, and once both speed and offset are small the
 * brick is snapped home and told it is done. Init must run before Update.
 */
using UnityEngine;

public class BrickImpactAnimation : BaseBrickAnimation
{
	private const float MIN_VELOCITY = 0.1f;
	private const float RUBBER_STRENGTH = 0.04f;
	private const float DUMPING = 0.985f;

	private BrickView _brick;
	public ImpactProcessor processor;

	public BrickImpactAnimation() : base()
	{
		this.processor = new ImpactProcessor(RUBBER_STRENGTH, DUMPING, MIN_VELOCITY);
	}

	public void Init(BrickView brick)
	{
		_brick = brick;
	}

	public void OnImpact(Vector2 impact)
	{
		processor.OnImpact(impact);
	}

	override public void Update(int timePassed)
	{
		processor.Update(timePassed);
		_brick.UpdateBrickPosition(
			processor.offset.x,
			processor.offset.y
		);

		if (IsComplete())
		{
			ForceComplete();
		}
	}

	public override bool IsComplete()
	{
		return processor.velocity.magnitude < MIN_VELOCITY && processor.offset.magnitude < 0.12f;
	}

	public override void ForceComplete()
	{
		// Zeroing first puts the brick exactly at rest instead of at the small offset the spring
		// still has.
		processor.Stop();
		_brick.UpdateBrickPosition(0, 0);
		_brick.OnBrickAnimationComplete();
	}
}
