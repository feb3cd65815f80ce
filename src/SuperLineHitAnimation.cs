/*
 * Runs one super striped hit effect. Init spawns the pooled object under the field's animation
 * layer, clears its trails, tints it by color id and sets the duration to the given value plus
 * 1000. Update adds elapsed time and despawns the object once IsComplete reports it done.
 */
using UnityEngine;
using UnityEngine.UI;
using QuickPool;

public class SuperLineHitAnimation : BaseFieldAnimation
{
	private const int EXTRA_DURATION = 1000;

	private GameObject _anim;
	private FieldView _fieldView;

	private SuperStrippedView superStrippedView;

	public void Init(int durationValue, FieldView fieldView, int colorId)
	{
		_fieldView = fieldView;

        _anim = PFPoolManager.Instance.Spawn("super_striped");
		superStrippedView = _anim.GetComponent<SuperStrippedView>();

		_anim.transform.SetParent(SingletonBehavior<LevelScreen>.Instance.GetFieldView().animationLayer, false);

		// Clears trails on all children, inactive ones included, so a reused pooled object shows
		// no streak from its last position.
		foreach (var item in _anim.GetComponentsInChildren<TrailRenderer>(true))
		{
			item.Clear();
		}

		// Only ids 1 to 6 set a color; any other id leaves the view's current color.
		switch (colorId)
		{
			case 1:
				superStrippedView.SetColor(ColorConst.SUPER_POLOSATIC_1);
				break;
			case 2:
				superStrippedView.SetColor(ColorConst.SUPER_POLOSATIC_2);
				break;
			case 3:
				superStrippedView.SetColor(ColorConst.SUPER_POLOSATIC_3);
				break;
			case 4:
				superStrippedView.SetColor(ColorConst.SUPER_POLOSATIC_4);
				break;
			case 5:
				superStrippedView.SetColor(ColorConst.SUPER_POLOSATIC_5);
				break;
			case 6:
				superStrippedView.SetColor(ColorConst.SUPER_POLOSATIC_6);
				break;
		}

		duration = durationValue + EXTRA_DURATION;
	}

	public void SetPosition(float x, float y)
	{
		_anim.transform.localPosition = new Vector3(x, y);
	}

	public void SetRotation(float rotate)
	{
		// Rotate adds to the current Z angle instead of setting it.
		_anim.transform.Rotate(0, 0, rotate);
	}

	public override void Update(int timePassed)
	{
		time += timePassed;
		if (IsComplete())
		{
			Cleanup();
		}
	}

	private void Cleanup()
	{
		_anim.Despawn();
	}
}
