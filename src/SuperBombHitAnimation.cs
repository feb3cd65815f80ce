/*
 * Shows a pooled bomb effect for 2500 time units. Init takes a "DonatBomb" object from the pool
 * and parents it to the field view's animation layer, keeping its local values, and SetPosition
 * then places it in that layer's space. Update accumulates time and despawns the object back to
 * the pool once IsComplete reports true.
 */
using PFExtensions;
using QuickPool;
using UnityEngine;
using Object = UnityEngine.Object;

public class SuperBombHitAnimation :  BaseFieldAnimation
{
    private const int DURATION = 2500;

    private GameObject _anim;
    private GameObject _animLeft;
    private GameObject _animRight;

    
    public void Init()
    {
        _anim = PFPoolManager.Instance.Spawn("DonatBomb", false);
        _anim.transform.SetParent(SingletonBehavior<LevelScreen>.Instance.GetFieldView().animationLayer, false);
        duration = DURATION;
    }

    public void SetPosition(float x, float y)
    {
        _anim.transform.localPosition = new Vector3(x, y);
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
