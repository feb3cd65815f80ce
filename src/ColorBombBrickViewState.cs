/*
 * Shows a colour bomb brick with the pooled color_bomb object, whose gem, shine and blow children
 * are switched on events. A data change turns on shine. A blow hides gem and shine, shows blow,
 * and after 0.95 seconds removes the view and despawns the object with its children reset for the
 * next use. Transforming from a simple brick loads the same way, with a separate short-lived VFX
 * spawned over the view.
 */
using DG.Tweening;
using QuickPool;
using UnityEngine;
using UnityEngine.UI;

public class ColorBombBrickViewState : BaseBrickViewState, ISpecialBrickViewState
{
    public ColorBombBrickViewState()
    {}

    public override void Load(BrickData brick, BrickView view)
    {
        base.Load(brick, view);
        AddIdleState(view);
    }

    public void LoadTransformFromSimple(BrickData brick, BrickView view)
    {
        Load(brick, view);
    }

    /// <summary>
    /// The VFX is parented to the view itself rather than the brick layer, and despawned 0.95 s
    /// later.
    /// </summary>
    public void AddTransformEffect(BrickView view)
    {
        var anim = PFPoolManager.Instance.Spawn("specialBrickVFX");
        anim.transform.SetParent(view.transform, false);

        SingletonBehavior<MainBehavior>.Instance.StartCoroutine(OnTransformAnimEnd(anim));
    }

    public override void OnStateSpecificDataChanged()
    {
        _anim.transform.Find("shine").gameObject.SetActive(true);
    }

    public override void DespawnStateObject()
    {
        DespawnColorBomb();
    }

    /// <summary>
    /// The child toggles return the pooled object to its idle look, gem on and blow and shine off,
    /// so the next spawn starts from that look.
    /// </summary>
    private void DespawnColorBomb()
    {
        if (_anim != null)
        {
            _anim.Despawn();
            _anim.transform.Find("gem").gameObject.SetActive(true);
            _anim.transform.Find("blow").gameObject.SetActive(false);
            _anim.transform.Find("shine").gameObject.SetActive(false);
            _view.SetDefaultState();
            _anim = null;
        }
    }

    private System.Collections.IEnumerator OnTransformAnimEnd(GameObject anim)
    {
        yield return new WaitForSeconds(.95f);

        anim.Despawn();
    }

    private void AddIdleState(BrickView view)
    {
        _anim = PFPoolManager.Instance.Spawn("color_bomb", false);
        _anim.transform.SetParent(view.brickLayer.transform, false);
    }

    public override void OnBrickBlow(bool isForcedSimple)
    {
        _anim.transform.Find("shine").gameObject.SetActive(false);

        var gemTr = _anim.transform.Find("gem");
        gemTr.gameObject.SetActive(false);

        var blowTr = _anim.transform.Find("blow");
        blowTr.gameObject.SetActive(true);

        // The brick is dropped at once; the view is removed only after the blow animation has had
        // time to play.
        _brick = null;

        SingletonBehavior<MainBehavior>.Instance.StartCoroutine(OnBlow());
    }

    private System.Collections.IEnumerator OnBlow()
    {
        yield return new WaitForSeconds(.95f);
        if (_view != null)
        {
            _view.fieldView.RemoveBrickView(_view);
        }
        DespawnColorBomb();
    }
}
