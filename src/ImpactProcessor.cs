/*
 * Integrates a damped spring for a 2D offset. Impacts add velocity. Each Update pulls the offset
 * back toward zero, damps the velocity and adds it to the offset. Stop zeroes both values.
 */
using UnityEngine;

public class ImpactProcessor
{
	public float minVelocity;
	public float dumping;
	public float rubberStrength;

	public Vector2 velocity;
	public Vector2 offset;

	public ImpactProcessor(float rubberStrength, float dumping, float minVelocity)
	{
		this.minVelocity = minVelocity;
		this.dumping = dumping;
		this.rubberStrength = rubberStrength;

		offset = new Vector2();
		velocity = new Vector2();
	}

	public void OnImpact(Vector2 impact)
	{
		velocity += impact;
	}
	
	public void Update(int timePassed)
	{
		// The pull grows with the squared distance from zero and points back along the offset's
		// angle; at zero offset it is zero.
		var power = rubberStrength * ((offset.x * offset.x) + (offset.y * offset.y));
		var angle = Mathf.Atan2(offset.y, offset.x);
		
		velocity.x -= Mathf.Cos(angle) * power;
		velocity.y -= Mathf.Sin(angle) * power;

		var factor = 0f;
		if (velocity.magnitude <= minVelocity)
		{
			// Slow motion is damped less: at 16 time units the factor is 0.985^13.3 ≈ 0.82,
			// against 0.985^16 ≈ 0.79 when fast.
			factor = Mathf.Pow(dumping, timePassed / 1.2f); 
		}
		else
		{
			factor = Mathf.Pow(dumping, timePassed);
		}

		velocity.x *= factor;
		velocity.y *= factor;
		
		offset += velocity;
	}
	
	public void Stop()
	{
		velocity.Set(0, 0);
		offset.Set(0, 0);
	}
}
