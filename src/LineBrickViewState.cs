/*
 * Shows a line brick with a pooled object chosen by the brick's colour id, rotated and offset when
 * the line is vertical. All line bricks share one static idle animation that drives the shared
 * material of the line VFX; it counts up on each spawn and down on each despawn, and is dropped
 * once it reports complete. Colour changes despawn and respawn 0.2 seconds later, a blow plays a
 * splash and then removes the view, and a transform to bomb swaps this state for a bomb state on
 * the same view.
 */
using DG.Tweening;
using QuickPool;
using UnityEngine;

public class LineBrickViewState : BaseBrickViewState, ITransformableBrickListener, ISpecialBrickViewState
{
    /// <summary>
    /// Static, so one instance serves every line brick; its use count follows how many are spawned.
    /// </summary>
    private static LineBrickIdleAnimation _sharedIdleAnim;
    private bool isVertical;
    private GameObject _body;
    private Transform _lines;

    private Transform _front;
    private Transform _back;
    
    /// <summary>
    /// Vertical offsets are added on spawn and subtracted on despawn, so the pooled object goes
    /// back to its horizontal layout.
    /// </summary>
    private float VERTICAL_BACK_OFFSET_X = -0.953f;
    private float VERTICAL_BODY_OFFSET_Y = 0.07f;
    private float VERTICAL_VFX_OFFSET_X = -0.12f;
    
    public LineBrickViewState()
    {
    }

    public override void Load(BrickData brick, BrickView view)
    {
        base.Load(brick, view);
        var state = (LineBrickState) brick.State;
        state.listener = this;
        isVertical = state.isVertical;

        Spawn(brick, view);
    }

    /// <summary>
    /// Despawning first lets a colour change call this again without leaving the previous object
    /// spawned.
    /// </summary>
    private void Spawn(BrickData brick, BrickView view)
    {
        DespawnStateObject();
        // With no brick there is nothing to show, so nothing is spawned.
        if (_brick != null)
        {
            // Pool key from the colour id: colour id 3 gives "line_3".
            _anim = PFPoolManager.Instance.Spawn("line_" + brick.color.id, false);
            _anim.transform.SetParent(view.brickLayer.transform, false);
        }
        if (_anim == null)
        {
            return;
        }
        _body = _anim.transform.Find("body").gameObject;
        _body.gameObject.SetActive(true);
        _front = _body.transform.Find("front");
        _back = _body.transform.Find("back");
        var vfx = _body.transform.Find("vfx");
        _lines = vfx.transform.Find("gem_polosat_form_fr_vfx 1");

        // Each change here has an exact inverse in DespawnStateObject, applied there in reverse
        // order.
        if (isVertical)
        {
            _body.transform.Rotate(Vector3.forward * 90);
            _body.transform.localPosition += new Vector3(0, VERTICAL_BODY_OFFSET_Y);
            
            _lines.Rotate(new Vector3(180, 0, 180));
            _back.Rotate(180, 0, 0);
            _lines.localPosition += new Vector3(VERTICAL_VFX_OFFSET_X,0,0);
            _back.localPosition += new Vector3(VERTICAL_BACK_OFFSET_X,0,0);
            _front.GetComponent<SpriteRenderer>().flipX = true;
            _back.GetComponent<SpriteRenderer>().flipX = true;
        }

        // The first spawn creates the shared idle animation and registers it with the updater;
        // later spawns only add a use. With no MeshRenderer on the lines no shared animation is
        // made, and the next spawn tries again.
        if (_sharedIdleAnim == null)
        {
            var renderer = _lines.GetComponent<MeshRenderer>();

            if (renderer == null)
            {
                return;
            }

            var myMaterial = renderer.sharedMaterial;

            _sharedIdleAnim = new LineBrickIdleAnimation(myMaterial);
            _view.fieldView.animUpdater.Push(_sharedIdleAnim);
        }
        else
        {
            _sharedIdleAnim.AddUse();
        }
    }

    public override void DespawnStateObject()
    {
        if (_anim != null)
        {
            _anim.Despawn();
            // Splash is turned off so the reused object does not start in its blow look.
            _anim.transform.Find("splash").gameObject.SetActive(false);
            
            if(isVertical)
            {
                _lines.localPosition -= new Vector3(VERTICAL_VFX_OFFSET_X,0,0);
                _back.localPosition -= new Vector3(VERTICAL_BACK_OFFSET_X,0,0);
                
                _back.Rotate(-180, 0, 0);
                _lines.Rotate(new Vector3(-180, 0, -180));
                _body.transform.localPosition -= new Vector3(0, VERTICAL_BODY_OFFSET_Y, 0);
                _body.transform.Rotate(Vector3.back * 90);

                _front.GetComponent<SpriteRenderer>().flipX = false;
                _back.GetComponent<SpriteRenderer>().flipX = false;
            }
            
            _view.SetDefaultState();
            _anim = null;

            // Releases this spawn's use of the shared idle animation and forgets it once complete,
            // so the next spawn creates a new one.
            if (_sharedIdleAnim != null)
            {
                _sharedIdleAnim.RemoveUse();
                if (_sharedIdleAnim.IsComplete())
                {
                    _sharedIdleAnim = null;
                }
            }
        }
    }

    public void AddTransformEffect(BrickView view)
    {
        var anim = PFPoolManager.Instance.Spawn("specialBrickVFX");
        anim.transform.SetParent(view.transform, false);

        SingletonBehavior<MainBehavior>.Instance.StartCoroutine(OnTransformAnimEnd(anim));
    }

    private System.Collections.IEnumerator OnTransformAnimEnd(GameObject anim)
    {
        yield return new WaitForSeconds(.95f);

        anim.Despawn();
    }

    public override void OnBrickBlow(bool isForcedSimple)
    {
        _brick = null;
        SingletonBehavior<MainBehavior>.Instance.StartCoroutine(OnBlow());
    }

    private System.Collections.IEnumerator OnBlow()
    {
        // Blown while a colour change had despawned it, there is nothing to splash.
        if (_anim != null)
        {
            _anim.transform.Find("splash").gameObject.SetActive(true);
            _body.gameObject.SetActive(false);
        }
        
        yield return new WaitForSeconds(.95f);
        if (_view != null)
        {
            _view.fieldView.RemoveBrickView(_view);
        }
    }

    public void OnBrickStateTransformedToLine()
    {
    }

    /// <summary>
    /// The view is captured before the state is torn down; SwitchState then clears and pools this
    /// state and installs the bomb state, which has already been loaded with the brick.
    /// </summary>
    public void OnBrickStateTransformedToBomb()
    {
        var view = _view;
        DespawnStateObject();

        var viewState = new BombBrickViewState();
        viewState.LoadTransformFromSimple(_brick, _view);
        _brick = null;
        view.SwitchState(viewState);
    }

    public void OnBrickStateTransformedToColorBomb()
    {
    }

    public void LoadTransformFromSimple(BrickData brick, BrickView view)
    {
        Load(brick, view);
    }

    /// <summary>
    /// The new object is spawned 0.2 s later with whatever brick and view this state still holds;
    /// until then _anim is null, which the blow path checks.
    /// </summary>
    public override void OnColorChanged()
    {
        DespawnStateObject();
        SingletonBehavior<MainBehavior>.Instance.Invoke(0.2f, Spawn, _brick, _view);
    }

    public void OnTransformAnimation(CellData cell)
    {
        
    }

    public void OnBrickStateTransformedToBoomerang()
    {
    }

    public void OnBrickStateTransformedToPie()
    {
    }
}
