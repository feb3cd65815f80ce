/*
 * Shows a rune brick with the pooled paint_drop object and a PaintDropColorAnimation bound to its
 * first child and run by the field's animation updater. Falling and landing play the fall and land
 * animator states. A blow shrinks and lowers that child over 0.5 s, shows a condition bubble,
 * waits 0.2 s, restores the child's position and scale, removes the view and despawns. Despawning
 * also unregisters and clears the paint animation.
 */
using DG.Tweening;
using QuickPool;
using UnityEngine;

public class RuneBrickViewState : BaseBrickViewState
{
    private PaintDropColorAnimation _paintAnim;
 
    private Animator _runeAnimator;
    public RuneBrickViewState()
    {
    }

    public override void Load(BrickData brick, BrickView view)
    {
        base.Load(brick, view);
        SpawnRune(view);

        _paintAnim = new PaintDropColorAnimation();
        // Spawning must come first, since the paint animation is tied to child 0 of the new
        // object.
        _paintAnim.Init(brick, _anim.transform.GetChild(0));
        _view.fieldView.animUpdater.Push(_paintAnim);
    }

    private void SpawnRune(BrickView view)
    {
        DespawnRune();

        _anim = PFPoolManager.Instance.Spawn("paint_drop", false);
        // Scale is reset before parenting; SetParent with false keeps this local scale under the
        // brick layer.
        _anim.transform.localScale = Vector3.one;
        _runeAnimator = _anim.GetComponent<Animator>();
        _anim.transform.SetParent(view.brickLayer.transform, false);
    }
    
    /// <summary>
    /// Only the falling case plays anything here; landing is handled by OnBrickLand.
    /// </summary>
    public override void OnBrickPositionChange(bool isFalling)
    {
        if (isFalling)
        {
            _runeAnimator.Play("fall");
        }
    }

    public override void OnBrickLand()
    {
        _runeAnimator.Play("land");
    }

    public override void DespawnStateObject()
    {
        DespawnRune();
    }

    /// <summary>
    /// Unregisters the paint animation if it is still plugged in, then clears and drops it along
    /// with the object.
    /// </summary>
    private void DespawnRune()
    {
        if (_anim != null)
        {
            _anim.Despawn();
            _anim.GetComponent<Animator>().StopPlayback();
            _view.SetDefaultState();
            _anim = null;

            if (_paintAnim.IsPlugedIn)
            {
                _view.fieldView.animUpdater.Remove(_paintAnim);
            }
            _paintAnim.Clear();
            _paintAnim = null;
        }
    }

    public override void Clear()
    {
        DespawnRune();
        base.Clear();
    }

    public override void OnBrickBlow(bool isForcedSimple)
    {
        SingletonBehavior<MainBehavior>.Instance.StartCoroutine(OnBlow());
    }

    private System.Collections.IEnumerator OnBlow()
    {
        var childTransform = _anim.transform.GetChild(0);
        // Captured before shrinking, so it can be put back before the object returns to the pool.
        var defaultScale = childTransform.localScale;

        var sequence = DOTween.Sequence();
        sequence.Insert(0f, childTransform.DOLocalMoveY(-.5f, .5f));
        sequence.Insert(0f, childTransform.DOScale(0f, .5f));
        yield return new WaitForSeconds(sequence.Duration());

        ConditionBubble.Instance.Create(_view.transform.localPosition, 1, -1);

        yield return new WaitForSeconds(.2f);

        // Zero-duration tweens put the child back at local y 0 and its original scale.
        sequence.Insert(0f, childTransform.DOLocalMoveY(0, 0));
        sequence.Insert(0f, childTransform.DOScale(defaultScale, 0));
        _view.fieldView.RemoveBrickView(_view);
        
        DespawnRune();
    }
}
