/*
 * Shows a marker animation on a brick's element layer and plays a fly-off when the element is
 * destroyed. Init instantiates the marker_anim prefab from Resources, registers as the element's
 * listener and enables the animator after a random 0 to 1 s delay, so markers across the field
 * start out of step. OnDestroyed reparents the object to the field's animation layer, plays
 * Star_count while tweening it toward the screen's left edge, and destroys it once the clip's
 * length has passed.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MarkerBrickElementView : IBrickElementListener
{
    private BrickView _view;
    private IBrickElement _element;

    private Animator _anim;
    
    public void OnDestroyed()
    {
        // Markers whose animator is gone or not yet enabled are skipped with a log message.
        if (_anim == null || !_anim.isActiveAndEnabled)
        {
            Debug.Log("null anim on Destroy");
            return;
        }
        SingletonBehavior<MainBehavior>.Instance.StartCoroutine(PlayDestroy());
    }

    private IEnumerator PlayDestroy()
    {
        // Moving to the animation layer lets the marker outlive the brick view while it flies.
        _anim.transform.SetParent(_view.fieldView.animationLayer);

        _anim.Play("Star_count");
        
        var sequence = DOTween.Sequence();
        // Flies to 0.5 units right of the screen's minimum world x over 1 s with a cubic ease-in.
        sequence.Insert(0f, _anim.transform.DOMoveX(_view.fieldView.ScreenMinInWorldSpace.x + .5f, 1f).SetEase(Ease.InCubic));
        
        var time = _anim.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(time);

        sequence.Kill();
        UnityEngine.Object.Destroy(_anim.gameObject);

        _anim = null;
    }

    public void Init(BrickView view, IBrickElement element)
    {
        _element = element;
        _view = view;

        ((MarkerBrickElement)element).listener = this;

        var prefab = Resources.Load<GameObject>("marker_anim");
        _anim = UnityEngine.Object.Instantiate(prefab).GetComponent<Animator>();
        _anim.transform.SetParent(_view.brickElementLayer.transform, false);

        // The null check covers markers destroyed before the delay runs out.
        SingletonBehavior<MainBehavior>.Instance.Invoke(UnityEngine.Random.Range(0, 1f), () =>
        {
            if (_anim != null)
            {
                _anim.enabled = true;
            }
        });
    }

    public void Clear()
    {
        ((MarkerBrickElement)_element).listener = null;
        _view = null;
    }
}
