/*
 * Places one brick on screen and forwards the brick data's events to a swappable view state that
 * owns the brick's visuals. Load picks a state from the factory, loads it, registers this view as
 * the brick's listener and positions it. After that, position, hit, blow, land, colour and hint
 * events arrive through the listener methods and are mostly passed on to the current state. One
 * impact animation at a time is tracked and registered with the field's animation updater, and
 * Clear takes everything down in order so the view can be reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using QuickPool;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public sealed class BrickView : MonoBehaviour, IBrickDataListener
{
    /// <summary>
    /// Debug readout rewritten every frame by Update; nothing in this class reads it back.
    /// </summary>
    public string cell;
    public FieldView fieldView;

    public AnimationData animationData;

    public GameObject brickLayer, brickElementLayer;

    /// <summary>
    /// Scale restored by SetDefaultState whenever a state despawns its pooled object.
    /// </summary>
    public Vector3 defaultScale = new Vector3(50f, 50f, 1f);
    
    private IBrickElementListener _brickElementView;
 
    private BrickData _brick;
    private IBrickViewState _state;
    private BaseBrickAnimation _currentAnimation;

    /// <summary>
    /// -1 means the brick did not come from the generator, 0 means it did and its renderers are
    /// hidden, 1 means they have been shown again.
    /// </summary>
    private int _stateAfterGenerated = -1;
    /// <summary>
    /// Local y below which a generated brick's renderers are turned back on.
    /// </summary>
    private float _rowOfGenerated;

    private readonly WaitForSeconds _wait3 = new WaitForSeconds(3f);
 
    public Animator additiveAnimator; 

    private Color _normalColor = new Color(1, 1, 1);
    /// <summary>
    /// Every renderer recoloured by SetTint, so ResetTint can restore exactly those.
    /// </summary>
    private List<SpriteRenderer> _tintedSprites = new List<SpriteRenderer>();

    /// <summary>
    /// The state is created and loaded before positioning because OnBrickPositionChange may call
    /// into it, and an element already on the brick at load time gets its view built here as well.
    /// </summary>
    public void Load(BrickData brick, BaseFieldView fieldView)
    {
        // A fresh AnimationData on every load, so nothing from a previous brick carries over.
        animationData = new AnimationData();
        animationData.view = gameObject;

        _brick = brick;
        this.fieldView = (FieldView) fieldView;

        _state = BrickViewStateFactory.PopBrickViewState(brick);
        _state.Load(brick, this);

        brick.listener = this;
        OnBrickPositionChange();
        
        if (brick.BrickElement != null)
        {
            OnBrickElementAdded(brick.BrickElement);
        }
    }

    private void Update()
    {
        if (_brick == null || _brick.FixedCell == null)
        {
            return;
        }

        // Formats as [col, row], so column 3, row 5 gives "[3, 5]".
        cell = String.Format("[{0}, {1}]", _brick.FixedCell.col, _brick.FixedCell.row);
    }

    public Transform GetCurrentBrick()
    {
        return (_state as BaseBrickViewState).GetAnim();
    }

    public void DespawnStateObject()
    {
        if (_state != null)
        {
            _state.DespawnStateObject();
        }
    }
    
    public void SetDefaultState()
    {
        transform.localScale = defaultScale;
    }

    /// <summary>
    /// Grid to local position uses a 1.1 unit pitch with rows growing downward: column 2, row 3
    /// gives (2.2, -3.3).
    /// </summary>
    public void OnBrickPositionChange(bool fromGenerator = false, bool fromFixToCell = false, bool fromStartFalling = false)
    {
        var x = 1.1f * _brick.floatCol;
        var y = -1.1f * _brick.floatRow;

        transform.localPosition = new Vector3(x, y, 0);
        // Spawning and starting a fall tell the state it is falling, fixing to a cell tells it it
        // is not, and plain moves do not notify the state at all.
        if (fromGenerator || fromStartFalling)
        {
            _state.OnBrickPositionChange(true);
        }
        else if (fromFixToCell)
        {
            _state.OnBrickPositionChange(false);
        }

        if (fromGenerator)
        {
            // A generated brick starts hidden, with the reveal threshold 0.8148148 below its spawn
            // y. Spawned at row 0 (y 0), it stays hidden until y drops below -0.8148148, which
            // happens once it reaches row 1 (y -1.1).
            _rowOfGenerated = y - 0.8148148f;

            recChanger(GetCurrentBrick(), false);

            _stateAfterGenerated = 0;
        }
        else if (_stateAfterGenerated != -1 && _stateAfterGenerated != 1 && y < _rowOfGenerated)
        {
            // Reached only in state 0 below the threshold; BackFadeFromGenerator sets state 1, so
            // the reveal runs once per generated brick.
            BackFadeFromGenerator();
        }
    }

    private void BackFadeFromGenerator()
    {
        _stateAfterGenerated = 1;
        recChanger(GetCurrentBrick(), true);
    }

    /// <summary>
    /// Depth-first walk that enables or disables the Renderer on the given transform and on every
    /// descendant, whatever the renderer type.
    /// </summary>
    private void recChanger(Transform t, bool val)
    {
        if (t.childCount > 0)
        {
            foreach (Transform child in t)
                recChanger(child, val);
        }

        if (t.gameObject.GetComponent<Renderer>() != null) t.gameObject.GetComponent<Renderer>().enabled = val;
    }

    /// <summary>
    /// The listener is detached before the state plays its blow, so no further brick events reach
    /// this view; the caterpillar, colour bomb, line and rune states remove the view from the field
    /// themselves afterwards.
    /// </summary>
    public void OnBrickBlow(bool isForcedSimple)
    {
        if (_currentAnimation != null)
        {
            ClearCurrentAnimation();
        }

        _brick.listener = null;
        _state.OnBrickBlow(isForcedSimple);
        _brick = null;
    }

    public void OnBrickHit()
    {
        if (_currentAnimation != null)
        {
            ClearCurrentAnimation();
        }

        _state.OnBrickHit();
    }

    public void OnBrickLand(int passedCellCount)
    {
        _state.OnBrickLand();
    }

    public void OnBrickTransform()
    {
    }

    public void OnBrickIsPrimaryInSwap()
    {
    }

    public void OnStateSpecificDataChanged()
    {
        _state.OnStateSpecificDataChanged();
    }

    public void OnColorChanged()
    {
        _state.OnColorChanged();
    }

    /// <summary>
    /// The hint ends three seconds later through HideHint, which reuses the cached WaitForSeconds.
    /// </summary>
    public void ShowHint(HintType type, bool needAdditive)
    {
        _state.OnHintStart(type, needAdditive);

        StartCoroutine(HideHint());
    }

    public void ShowFailSwap(CellData targetCell)
    {
        _state.OnFailSwap(targetCell);
    }

    /// <summary>
    /// Ends the hint on whichever state is current when the wait finishes.
    /// </summary>
    private IEnumerator HideHint()
    {
        yield return _wait3;
        _state.OnHintEnd();
    }
    
    /// <summary>
    /// Teardown order: stop the animation, undo tints, drop the element view, clear the state and
    /// replace it with what PushToPool returns, then detach from the brick and the field.
    /// </summary>
    public void Clear()
    {
        if (_currentAnimation != null)
        {
            ClearCurrentAnimation();
        }

        ResetTint();

        if (_brickElementView != null)
        {
            _brickElementView.Clear();
            _brickElementView = null;
        }

        _state.Clear();
        _state = _state.PushToPool();
            
        if (_brick != null)
        {
            _brick.listener = null;
            _brick = null;
        }

        fieldView = null;
    }

    public BrickData Brick
    {
        get { return this._brick; }
    }

    /// <summary>
    /// Caterpillars, locusts and bricks in a cell that covers bricks ignore impacts.
    /// </summary>
    public void OnImpact(Vector2 source, float strength)
    {
        if (_brick.isCaterpillar || _brick.isLocust || (_brick.FixedCell != null && _brick.FixedCell.coversBricks))
        {
            return;
        }
        // Direction from the impact source to this brick; the push has length strength along it.
        // Source (0, 0), brick at (1.1, 0) and strength 2 give angle 0 and push (2, 0).
        var angle = Mathf.Atan2(transform.localPosition.y - source.y, transform.localPosition.x - source.x);

        var anim = new BrickImpactAnimation();
        anim.Init(this);
        anim.OnImpact(new Vector2(strength * Mathf.Cos(angle), strength * Mathf.Sin(angle)));
        // An impact that arrives while another animation runs is not installed, so the running one
        // continues.
        if (_currentAnimation == null)
        {
            SetAnimation(anim);
        }
    }

    private void SetAnimation(BaseBrickAnimation anim)
    {
        if (_currentAnimation != null)
        {
            ClearCurrentAnimation();
        }
        fieldView.animUpdater.Push(anim);
        _currentAnimation = anim;
    }

    /// <summary>
    /// Called before hits, blows and new animations, so at most one animation is tracked and
    /// registered at a time.
    /// </summary>
    public void ClearCurrentAnimation()
    {
        if (_currentAnimation == null)
        {
            return;
        }
        if (!_currentAnimation.IsComplete())
        {
            _currentAnimation.ForceComplete();
        }

        // Checked again after ForceComplete, so removal is skipped if the field was reset in the
        // meantime.
        if (_currentAnimation != null && _currentAnimation.IsPlugedIn)
        {
            fieldView.animUpdater.Remove(_currentAnimation);
        }
        _currentAnimation = null;
    }

    /// <summary>
    /// The old state is cleared and pooled before the caller's already loaded state takes over.
    /// </summary>
    public void SwitchState(IBrickViewState targetState)
    {
        _state.Clear();
        _state.PushToPool();
        _state = targetState;
    }
    
    public void OnBrickElementAdded(IBrickElement element)
    {
        _brickElementView = BrickElementViewFactory.Create(element);
        if (_brickElementView != null)
        {
            _brickElementView.Init(this, element);
        }
    }
    
    public void OnBrickElementRemoved(IBrickElement element)
    {
        if (_brickElementView != null)
        {
            _brickElementView.Clear();
            _brickElementView = null;
        }
    }

    /// <summary>
    /// Extra offsets are added on top of the grid position; a positive extraDY moves the brick down
    /// because rows map to negative y, and z is always 0.
    /// </summary>
    public void UpdateBrickPosition(float extraDX = 0, float extraDY = 0)
    {
        if (_brick == null)
        {
            return;
        }
        transform.localPosition = new Vector3(1.1f * _brick.floatCol + extraDX, -1.1f * _brick.floatRow - extraDY);
    }

    /// <summary>
    /// Counterpart of ClearCurrentAnimation for an animation that finished on its own: it
    /// unregisters and forgets the current one.
    /// </summary>
    public void OnBrickAnimationComplete()
    {
        if (_currentAnimation.IsPlugedIn)
        {
            fieldView.animUpdater.Remove(_currentAnimation);
        }
        _currentAnimation = null;
    }

    public void SetSortingLayer(string layerName)
    {
        // Called without includeInactive, GetComponentsInChildren skips renderers on inactive
        // children, so they keep their old layer.
        var renderers = transform.GetComponentsInChildren<SpriteRenderer>();
        if (renderers == null)
        {
            return;
        }
        foreach (var spriteRenderer in renderers)
        {
            spriteRenderer.sortingLayerName = layerName;
        }
    }

    public void SetSortingOrder(int value)
    {
        var renderers = transform.GetComponentsInChildren<SpriteRenderer>();
        if (renderers == null)
        {
            return;
        }
        foreach (var spriteRenderer in renderers)
        {
            spriteRenderer.sortingOrder = value;
        }
    }

    /// <summary>
    /// Each call appends its renderers, so repeated tints list a renderer more than once; ResetTint
    /// just resets every entry.
    /// </summary>
    public void SetTint(Color color)
    {
        var renderers = transform.GetComponentsInChildren<SpriteRenderer>();
        if (renderers == null)
        {
            return;
        }
        foreach (var spriteRenderer in renderers)
        {
            spriteRenderer.color = color;
            _tintedSprites.Add(spriteRenderer);
        }
    }

    /// <summary>
    /// Restores white, skips renderers destroyed since they were tinted, and empties the list.
    /// </summary>
    public void ResetTint()
    {
        foreach (var spriteRenderer in _tintedSprites)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.color = _normalColor;
            }
        }
        _tintedSprites.Clear();
    }
}
