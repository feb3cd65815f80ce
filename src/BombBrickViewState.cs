/*
 * Shows a brick as a bomb. Loading records the color id and spawns a pooled bomb object, chosen by
 * that id, under the view's brick layer, replacing any earlier one. A hit shows a splash child for
 * 0.95 seconds. A blow spawns a color-tinted particle effect at the brick's field position and
 * hides the bomb children; 1.5 seconds later everything is despawned and the view is removed from
 * the field. Coroutines run on the MainBehavior singleton, and DespawnBomb re-enables the hidden
 * children when it returns the bomb to the pool.
 */
using UnityEngine;
using System.Collections;
using QuickPool;

public class BombBrickViewState : BaseBrickViewState, ISpecialBrickViewState
{
	public int ColorId { get; private set; }
	private GameObject _blowEffect;

	public override void Load(BrickData brick, BrickView view)
	{
		base.Load(brick, view);

		// A brick without a color leaves ColorId at its previous value.
		if (brick.color != null)
		{
			ColorId = brick.color.id;
		}

		AddIdleState(view);
	}

	public void AddTransformEffect(BrickView view)
	{
		var fxView = PFPoolManager.Instance.Spawn("specialBrickVFX");
		fxView.transform.SetParent(view.transform, false);

		SingletonBehavior<MainBehavior>.Instance.StartCoroutine(OnTransformAnimEnd(fxView));
	}

	IEnumerator OnTransformAnimEnd(GameObject anim)
	{
		yield return new WaitForSeconds(0.95f);
		anim.Despawn();
	}

	public override void DespawnStateObject()
	{
		DespawnBomb();
	}

	private void DespawnBomb()
	{
		// Each pooled object is nulled after despawning, so a repeated call does not despawn it
		// twice.
		_view.SetDefaultState();

		if (_blowEffect != null)
		{
			_blowEffect.Despawn();
			_blowEffect = null;
		}

		if (_anim != null)
		{
			_anim.Despawn();
            _anim.transform.Find("bomb").gameObject.SetActive(true);
            _anim.transform.Find("bomb_shell_anim").gameObject.SetActive(true);
            _anim = null;
		}
	}

	private void AddIdleState(BrickView view)
	{
        DespawnBomb();
        _anim = PFPoolManager.Instance.Spawn("bomb" + "_" + _brick.color.id);
        _anim.transform.SetParent(view.brickLayer.transform, false);
	}

	public void LoadTransformFromSimple(BrickData brick, BrickView view)
	{
		Load(brick, view);
	}

	public override void OnBrickBlow(bool isForcedSimple)
    {
        if (_view != null)
        {
			_blowEffect = PFPoolManager.Instance.Spawn("small_bomb_blow");
			var emitters = _blowEffect.GetComponents<ParticleSystem>();
			Color color = _brick.color.GetColor();
			foreach (var emitter in emitters)
			{
				var main = emitter.main;
				main.startColor = color;
			}
			_blowEffect.transform.SetParent(_view.fieldView.animationLayer, false);

            // Cancels the field's scale so the effect keeps its own size: at field scale 0.31 the
            // effect is scaled by about 3.2.
            float scale = 1.0f / _view.fieldView.transform.localScale.x;

            _blowEffect.transform.localScale = new Vector3(scale, scale, scale);

            float x = _brick.floatCol * BaseFieldView.CELL_SIZE;
			// Position is the column and negated row times 1.1, so col 2, row 3 gives (2.2, -3.3).
			float y = -_brick.floatRow * BaseFieldView.CELL_SIZE;
			_blowEffect.transform.localPosition = new Vector3(x, y);

        }
		base.OnBrickBlow(isForcedSimple);
		_anim.transform.Find("bomb").gameObject.SetActive(false);
        _anim.transform.Find("bomb_shell_anim").gameObject.SetActive(false);
        // The brick reference is released here; the coroutine needs only _view and ColorId.
        _brick = null;
		SingletonBehavior<MainBehavior>.Instance.StartCoroutine(OnBlow());
    }

	private IEnumerator OnBlow()
	{
		// Uses ColorId, set at load or color change, because _brick is already null by now.
		TryCreateConditionBubble();
		yield return new WaitForSeconds(1.5f);
		DespawnBomb();
        if (_view != null)
        {
			_view.fieldView.RemoveBrickView(_view);
        }
	}

	private void TryCreateConditionBubble()
	{
        if (_view != null)
        {
			ConditionBubble.Instance.Create(_view.transform.localPosition, 10, ColorId);
        }
    }
	
	public override void OnBrickHit()
	{
		base.OnBrickHit();
        _anim.transform.Find("splash").gameObject.SetActive(true);
		SingletonBehavior<MainBehavior>.Instance.StartCoroutine(OnHit());

	}

	private IEnumerator OnHit()
	{
		yield return new WaitForSeconds(.95f);
		// _anim may have been despawned and nulled during the wait, so both it and the splash
		// child are checked.
		var splash = _anim != null ? _anim.transform.Find("splash") : null;
        if (_anim != null && splash != null)
        {
            splash.gameObject.SetActive(false);
        }    
	}

	public override void OnColorChanged()
	{
        // Replaces the bomb object with the one for the new color id.
        DespawnBomb();
        ColorId = _brick.color.id;
        AddIdleState(_view);
	}
}
