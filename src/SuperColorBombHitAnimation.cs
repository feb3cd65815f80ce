/*
 * Sends a colored ray from the bomb's epicenter to each target cell. Init loads the ray prefab,
 * and CreateHitEffect makes one hidden ray per cell, shows the child matching that cell's brick
 * color, and gives the ray a curved path from the epicenter to the cell. The animation's duration
 * becomes the largest delay, and each ray flies during the 500 units that end at its cell's delay.
 * Update moves the active rays along their curves and destroys every ray once time reaches
 * duration.
 */
using PFExtensions;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class SuperColorBombHitAnimation : BaseFieldAnimation
{
    private List<HelperData> _animationsData;
    private GameObject _rayPrefab;

    private class HelperData
    {
        public GameObject rayAnim;
        public float rayDelay;
        public float rayDuration;
        public float duration;
        public float fromX;
        public float fromY;
        public float toX;
        public float toY;
        public Curve2D curve;
    }

    public void Init(List<CellData> cells, List<int> delays, CellData epicenter)
    {
        _rayPrefab = Resources.Load<GameObject>("color_bomb_super_boom2");
        _animationsData = new List<HelperData>();
        
        CreateHitEffect(cells, delays, epicenter);
    }

    /// <summary>
    /// cells and delays are read by the same index, so delays needs an entry for every cell.
    /// </summary>
    private void CreateHitEffect (List<CellData> cells, List<int> delays, CellData epicenter)
    {
        float dur = 0;
        
        for (int i = 0; i < cells.Count; i++)
        {
            var data = new HelperData();
            data.fromX = 1.1f * epicenter.col;
            data.fromY = -1.1f * epicenter.row;
            data.toX = 1.1f * cells[i].col;
            data.toY = -1.1f * cells[i].row;
            // The ray leaves 500 before the cell's delay and arrives exactly at it. Example: a
            // delay of 800 gives rayDelay 300 and an end time of 800.
            data.rayDelay = delays[i] - 500;
            data.rayDuration = 500;
            data.duration = delays[i];
            
            _animationsData.Add(data);

            dur = data.duration;
            data.rayAnim = Object.Instantiate(_rayPrefab, SingletonBehavior<LevelScreen>.Instance.GetFieldView().animationLayer);
            data.rayAnim.SetActive(false);
            var effect = data.rayAnim.GetComponent<SuperColorBombEffect>();

            // Color ids outside the six listed cases switch no child on.
            switch (cells[i].fixedBrick.color.id)
            {
                case (int)Colors.Yellow:
                {
                    effect.ActivateYellow();
                    break;
                }
                case (int)Colors.Red:
                {
                    effect.ActivateRed();
                    break;
                }
                case (int)Colors.Blue:
                {
                    effect.ActivateBlue();
                    break;
                }
                case (int)Colors.Orange:
                {
                    effect.ActivateOrange();
                    break;
                }
                case (int)Colors.Green:
                {
                    effect.ActivateGreen();
                    break;
                }
                case (int)Colors.Purple:
                {
                    effect.ActivatePurple();
                    break;
                }
            }
                
            data.rayAnim.transform.localPosition = new Vector2(data.fromX, data.fromY);
            ConstructCurve(data);

            if ((int)dur > duration)
            {
                duration = (int)dur;
            }
        }
    }

    private void ConstructCurve(HelperData helper)
    {
        float xPower = 0;
        float yPower = 0;
        var xDif = (helper.toX - helper.fromX) * 0.5f;
        var yDif = (helper.toY - helper.fromY) * 0.5f;

        // Random.Range on ints excludes its maximum, so it returns -1 or 0 and each branch comes
        // up about half the time. The first branch keeps the full x half-difference as xPower; the
        // second halves it.
        if (Random.Range(-1, 1) >= 0)
        {
            xPower = xDif;
            yPower = yDif * 0.5f;
        }
        else
        {
            xPower = xDif * 0.5f;
            yPower = yDif;
        }

        var curve = new Curve2D();
        curve.AddDot(helper.fromX, helper.fromY, 0, 0);
        curve.AddDot(helper.fromX + xDif, helper.fromY + yDif, xPower, xPower);
        curve.AddDot(helper.toX, helper.toY, 0, 0);
        curve.FinishConstruction();
        
        helper.curve = curve;
    }

    public override void Update(int timePassed)
    {
        time += timePassed;

        foreach (var anim in _animationsData)
        {
            // Rays whose end time has passed are skipped, so they stay where their last frame left
            // them.
            if(anim == null || (anim.duration < time))
            {
                continue;
            }
            
            if (time > anim.rayDelay)
            {
                anim.rayAnim.SetActive(true);
                var dur = anim.duration - time;

                if (dur > 0)
                {
                    // Curve progress is the fraction of the 500-unit flight that has elapsed.
                    // Example: with rayDelay 300, time 550 gives 0.5.
                    var newPos = anim.curve.GetPointByTime((time - anim.rayDelay) / anim.rayDuration);
                    anim.rayAnim.transform.localPosition = new Vector3(newPos.x, newPos.y);
                    continue;
                }

                // Reached only when time equals the ray's end time exactly, which places the ray
                // on its target.
                anim.rayAnim.transform.localPosition = new Vector3(anim.toX, anim.toY);
            }
        }

        if(IsComplete())
        {
            Cleanup();
        }
    }

    private void Cleanup()
    {
        foreach (var anim in _animationsData)
        {
            Object.Destroy(anim.rayAnim);
        }

        _rayPrefab = null;
        _animationsData = null;
    }

    public override bool IsComplete()
    {
        return time >= duration;
    }

    public override void ForceComplete()
    {
        // Advances time past duration, whether time started before or after it, so this Update
        // call reaches Cleanup.
        Update(Mathf.Abs(duration - time) + 1);
    }
}
