/*
 * Drives a brick view's default per-state behaviour: Load binds the brick data, its view and the
 * view's Animator, and most event hooks are empty virtual methods for subclasses to override. Hint
 * and landing events play named Animator clips. A failed swap plays a flat clip toward the blocked
 * neighbour and spawns a pooled effect, which a coroutine on the MainBehavior singleton despawns
 * 0.95 seconds later. Load must run before any Animator-driven hook, because animator and _brick
 * are only set there. Clear unbinds the brick and view but leaves animator and _anim as they are.
 */
using UnityEngine;
using System.Collections;
using QuickPool;

public class BaseBrickViewState : IBrickViewState
{
	protected BrickView _view;
	protected BrickData _brick;
	protected Animator animator;

	/// <summary>
	/// Not assigned in this class; subclasses spawn into it, and GetAnim throws a
	/// NullReferenceException while it is still null.
	/// </summary>
	protected GameObject _anim;

	public virtual void Load(BrickData brick, BrickView view)
	{
		_view = view;
		_brick = brick;

		animator = view.GetComponent<Animator>();
	}

	public virtual void Clear()
	{
		_view = null;
		_brick = null;
	}

	public virtual IBrickViewState PushToPool()
	{
		return null;
	}

	public virtual void OnBrickBlow(bool isForcedSimple)
	{
	}

	public virtual void OnBrickHit()
	{
	}

	public virtual void Update(int timePassed)
	{
	}

	public virtual void OnStateSpecificDataChanged()
	{
	}

	public virtual void OnColorChanged()
	{
	}

    public virtual void OnHintStart(HintType type, bool needAdditive)
	{
        // Hint types without a case fall to default and play nothing; needAdditive is not read
        // here.
        switch (type)
        {
            case HintType.Blink:
                animator.Play("blink");
                break;

            case HintType.SecondaryLeft:
                animator.Play("SecondaryLeft");
                break;

            case HintType.SecondaryTop:
                animator.Play("SecondaryTop");
                break;

            case HintType.SecondaryRight:
                animator.Play("SecondaryRight");
                break;

            case HintType.SecondaryBottom:
                animator.Play("SecondaryBottom");
                break;

            case HintType.SecondaryCenterV:
                animator.Play("SecondaryCenterV");
                break;

            case HintType.SecondaryCenterH:
                animator.Play("SecondaryCenterH");
                break;

            case HintType.PrimaryLeft:
                animator.Play("PrimaryLeft");
                break;

            case HintType.PrimaryTop:
                animator.Play("PrimaryTop");
                break;

            case HintType.PrimaryRight:
                animator.Play("PrimaryRight");
                break;

            case HintType.PrimaryBottom:
                animator.Play("PrimaryBottom");
                break;

            default:
                break;
        }
    }

    public virtual void OnFailSwap(CellData targetCell)
	{
        Vector3 position = new Vector3(0, 0, 1f);
        Vector3 rotation = new Vector3(0, 0, 0);

        // Picks the neighbour of the brick's fixed cell that matches the target. For example, a
        // target on the right plays flatLeft and puts the vertical effect half a cell left (x =
        // -0.5, z = 1); a target on the left mirrors this with x = 0.5 and a -180 degree Y turn.
        // If no neighbour matches, nothing plays, and FixedCell must be non-null.
        if (_brick.FixedCell.rightCell == targetCell)
        {
            animator.Play("flatLeft");
            
            position.x = -0.5f;
            rotation.y = 0;
            
            // add effect
            AddFailMoveEffect("v", position, rotation);
        }
        else if (_brick.FixedCell.leftCell == targetCell)
        {
            animator.Play("flatRight");

            position.x = 0.5f;
            rotation.y = -180;

            AddFailMoveEffect("v", position, rotation);
        }
        else if (_brick.FixedCell.bottomCell == targetCell)
        {
            animator.Play("flatTop"); 

            position.y = 0.5f;
            rotation.y = 0;

            // add effect
            AddFailMoveEffect("h", position, rotation);

        }
        else if (_brick.FixedCell.topCell == targetCell)
        {
            animator.Play("flatBottom");

            position.y = -0.5f;
            rotation.y = 0;

            AddFailMoveEffect("h", position, rotation);

        }
    }

    /// <summary>
    /// Spawns the pooled "fail move_" effect for orientation v or h and parents it to the brick
    /// view without keeping world position, so the given position and Euler rotation are local to
    /// the brick.
    /// </summary>
    public void AddFailMoveEffect(string orientation, Vector3 position, Vector3 rotation)
    {
        var fxView = PFPoolManager.Instance.Spawn("fail move_"+orientation);
        fxView.transform.SetParent(_view.transform, false);
        fxView.transform.localPosition = position;
        fxView.transform.localRotation = Quaternion.Euler(rotation);

        SingletonBehavior<MainBehavior>.Instance.StartCoroutine(OnFailSwapAnimEnd(fxView));
    }

    /// <summary>
    /// Runs on the MainBehavior singleton because this state class is not a MonoBehaviour and
    /// cannot start coroutines itself; after 0.95 seconds the effect goes back to the pool.
    /// </summary>
    IEnumerator OnFailSwapAnimEnd(GameObject anim)
    {
        yield return new WaitForSeconds(0.95f);
        anim.Despawn();
    }

    public virtual void OnHintEnd()
	{
	}

	public virtual void OnBrickLand()
	{
		animator.Play("drop");
	}

	public virtual void DespawnStateObject()
	{
	}

	public virtual Transform GetAnim()
	{
		return _anim.transform;
	}

	public virtual void OnBrickPositionChange(bool isFalling)
	{
	}
}
