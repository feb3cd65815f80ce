/*
 * Shows a super-hit effect for 400 time units. Init loads the prefab from Resources and
 * instantiates it under the field view's animation layer, and SetPosition places it in that
 * layer's space. Update accumulates time and destroys the object once IsComplete reports true.
 */
using PFExtensions;
using UnityEngine;
using Object = UnityEngine.Object;

public class SuperCellHitAnimation : BaseFieldAnimation
{
    private const int DURATION = 400;

    private GameObject _anim;
    private GameObject _animLeft;
    private GameObject _animRight;

    
    public void Init()
    {
        var prefab = Resources.Load<GameObject>("vfx_items_super_hit");
        _anim = Object.Instantiate(prefab, SingletonBehavior<LevelScreen>.Instance.GetFieldView().animationLayer);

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
        Object.Destroy(_anim);
    }
}
