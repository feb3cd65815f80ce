/*
 * Visual state of an ordinary colored brick. Load registers as the brick state's listener, records
 * the color id and spawns a pooled brick_<color> object into the brick layer, with an additive
 * sprite overlay. A forced blow removes the brick view at once; otherwise the blow child plays for
 * 0.95 seconds with a condition bubble before removal. Transforms into line, bomb or color bomb
 * states add an effect at once and switch to the new view state 500 ms later through the level's
 * time line. A color change despawns the object and respawns it in the new color 0.2 seconds
 * later.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using System;
using QuickPool;

public class SimpleBrickViewState : BaseBrickViewState, ITransformableBrickListener
{
    /// <summary>
    /// Kept apart from the brick so the bubble in OnBlow still has the color after _brick is set to
    /// null.
    /// </summary>
    public int ColorId { get; private set; }

    public SimpleBrickViewState()
    {
    }

    public override void Load(BrickData brick, BrickView view)
    {
        base.Load(brick, view);

        var simpleState = brick.State as SimpleBrickState;
        simpleState.listener = this;
        
        ColorId = brick.color.id;
        
        SpawnBrick(view);
    }

    void SpawnBrick(BrickView view)
    {
        // Despawns any previous object first, so a respawn replaces the object instead of stacking
        // a second one.
        DespawnStateObject();
        // _brick is null after a blow or a transform, so a delayed respawn then spawns nothing.
        if (_brick != null)
        {
            _anim = PFPoolManager.Instance.Spawn("brick_" + _brick.color.id);
            _anim.transform.SetParent(view.brickLayer.transform, false);

            // Load additive
            var sprite = _anim.transform.Find("gem").GetComponentInChildren<SpriteRenderer>().sprite;
            LoadAdditive(sprite);
        }
    }
    public override void DespawnStateObject()
    {
        if (_anim != null)
        {
            _anim.Despawn();

            // Resets the children to their resting look so the pooled object is ready for its next
            // spawn.
            _anim.transform.Find("gem").gameObject.SetActive(true);
            _anim.transform.Find("blow").gameObject.SetActive(false);

            _view.SetDefaultState();
            _anim = null;
        }
    }

    public override void OnBrickBlow(bool isForcedSimple)
    {
        var simpleState = _brick.State as SimpleBrickState;
        if (simpleState != null)
        {
            simpleState.listener = null;
        }

        // Clearing _brick makes a pending transform callback or delayed respawn do nothing.
        _brick = null;

        if (isForcedSimple)
        {
            if (_view != null)
            {
                _view.fieldView.RemoveBrickView(_view);
            }
        }
        else
        {
            // Runs on MainBehavior because this state is not a MonoBehaviour; the coroutine still
            // uses _anim and _view.
            SingletonBehavior<MainBehavior>.Instance.StartCoroutine(OnBlow());
        }
    }

    IEnumerator OnBlow()
    {
        if (_anim == null)
        {
            yield break;
        }

        var gem = _anim.transform.Find("gem");
        if (gem != null && gem.gameObject != null)
        {
            gem.gameObject.SetActive(false);
        }

        var blow = _anim.transform.Find("blow");
        if (blow != null && blow.gameObject != null)
        {
            blow.gameObject.SetActive(true);
        }

        TryCreateConditionBubble();

        // The wait covers the blow animation before the brick view is removed from the field.
        yield return new WaitForSeconds(0.95f);

        if (_view != null)
        {
            _view.fieldView.RemoveBrickView(_view);
        }
    }

    // Note: special bubble animation
    private void TryCreateConditionBubble()
    {
        if (_view != null)
        {
            ConditionBubble.Instance.Create(_view.transform.localPosition, 10, ColorId);
        }
    }

    public void OnBrickStateTransformedToLine()
    {
        var state = new LineBrickViewState();
        TransformToSpecial(state);
    }

    public void OnBrickStateTransformedToBomb()
    {
        var state = new BombBrickViewState();
        TransformToSpecial(state);
    }

    public void OnBrickStateTransformedToColorBomb()
    {
        var state = new ColorBombBrickViewState();
        TransformToSpecial(state);
    }

    void TransformToSpecial(ISpecialBrickViewState newState)
    {
        // The effect starts at once on the current view, while the state switch waits
        // SPECIAL_BRICK_TRANSFORM_DELAY ms of level time.
        newState.AddTransformEffect(_view);

        const int SPECIAL_BRICK_TRANSFORM_DELAY = 500;
        _brick.field.level.timeLineManager.Add(SPECIAL_BRICK_TRANSFORM_DELAY, o =>
        {
            // If the brick blew during the delay, the transform is dropped.
            if (_brick == null)
            {
                return;
            }

            newState.LoadTransformFromSimple(_brick, _view);

            DespawnStateObject();
            _view.SwitchState(newState);

            // This state is finished; nulling _brick stops later callbacks from acting on the
            // brick that newState now owns.
            _brick = null;
        });
    }

    public void OnBrickStateTransformedToBoomerang()
    {
    }

    public void OnBrickStateTransformedToPie()
    {
    }

    public override void OnColorChanged()
    {
        DespawnStateObject();
        ColorId = _brick.color.id;

        // The respawn runs 0.2 s later and reads the color from _brick at that time.
        MainBehavior.Instance.Invoke(0.2f, SpawnBrick, _view);
    }

    #region ITransformableBrickListener implementation

    public void OnTransformAnimation(CellData cell)
    {
        // Cells are 1.1 units apart with rows going down; the temporary copy slides there over 0.2
        // s and is then reset and returned to the pool.
        float animX = cell.col * 1.1f;
        float animY = cell.row * 1.1f;
        
        var anim = PFPoolManager.Instance.Spawn("brick_" + _brick.color.id);
        anim.transform.localPosition = _view.transform.localPosition;

        anim.transform.DOLocalMove(new Vector3(animX, -animY), 0.2f).OnComplete(() =>
        {
            anim.transform.localPosition = Vector3.zero;
            anim.SetActive(false);
            anim.Despawn();
        });
    }

    public Vector3 GetPosition()
    {
        return _view.transform.position;
    }

    #endregion

    public override void OnHintStart(HintType type, bool needAdditive)
    {
        base.OnHintStart(type, needAdditive);

        // Raises the sorting order during a hint; OnHintEnd puts it back to 0.
        _view.SetSortingOrder(1);

        if (needAdditive)
            _view.additiveAnimator.SetTrigger("Play");
    }

    public override void OnHintEnd()
    {
        base.OnHintEnd();

        _view.SetSortingOrder(0);
    }

    public void LoadAdditive(Sprite sprite)
    {
        // The additive animator is created once per brick view and reused, so later loads only
        // swap its sprite.
        if (_view.additiveAnimator == null)
        {
            // Instantiate animator prefab
            var prefab = Resources.Load("additive");
            // Parented to the view's BrickLayer child.
            var animatorObject = UnityEngine.Object.Instantiate(prefab, _view.transform.Find("BrickLayer")) as GameObject;
            animatorObject.name = "additive";
            _view.additiveAnimator = animatorObject.GetComponent<Animator>();
        }

        var spriteRenderer = _view.additiveAnimator.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
    }
}
