/*
 * Scrolls a shared material's texture vertically while bricks use it. A use count starting at one
 * keeps it alive, and it reports complete when the count reaches zero. ForceComplete drops the
 * material so later updates do nothing.
 */
using UnityEngine;

public class LineBrickIdleAnimation : BaseFieldAnimation
{
	private const float MIN_OFFSET = 0f;
	private const float MAX_OFFSET = 2f;
	private const float OFFSET_SPEED = 0.002f;

	private Material _material;

	private float _offset;
	private int _useCount;

	public LineBrickIdleAnimation(Material material) : base()
	{
		_material = material;
		_useCount = 1;
	}
	
	public override void Update(int timePassed)
	{
		if (_material == null)
		{
			return;
		}

		// At 0.002 per time unit, the offset passes 2 after about 1000 units and wraps back to 0.
		_offset += timePassed * OFFSET_SPEED;

		if (_offset > MAX_OFFSET)
		{
			_offset = MIN_OFFSET;
		}

		var offsetVector = _material.mainTextureOffset;
		offsetVector.y = _offset;
		_material.mainTextureOffset = offsetVector;
	}

	public override void ForceComplete()
	{
		_useCount = 0;
		_material = null;
	}
	
	public void AddUse()
	{
		_useCount++;
	}

	public void RemoveUse()
	{
		_useCount--;
		if (_useCount < 0)
		{
			_useCount = 0;
			Debug.LogWarning("LineBrickIdleAnimation: removed more uses than expected");
		}
	}

	public override bool IsComplete()
	{
		return _useCount == 0;
	}
}
