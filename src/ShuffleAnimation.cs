/*
 * Plays the field shuffle as a wave of scale pops spreading from the field's centre. For each
 * cell, Init queues two timed entries. First the fake view's brick layer grows from 1 to 1.5 and
 * is then destroyed with its parent; right after that, the real view's brick layer shrinks from
 * 1.5 to 1. A cell's start delay grows with its row or column distance from the centre, and
 * duration becomes the latest finish time. Update scales each running entry by linear
 * interpolation and drops all references once the animation is complete.
 */
using System.Collections.Generic;
using PFExtensions;
using UnityEngine;
using Object = UnityEngine.Object;

public class ShuffleAnimation : BaseFieldAnimation
{
    private List<ShuffleAnimationData> _animData;
    private Dictionary<CellData, GameObject> _fakeViews;
    private List<CellData> _cells;
    private FieldData _field;

    private Vector3 _newScale = Vector3.zero;
    
    private const int DURATION = 200;
    private const int CELL_DELAY = 120;

    private const float TIME_SCALE = 1;
    
    public void Init(FieldData field, List<CellData> cells, Dictionary<CellData, GameObject> views, Dictionary<CellData, GameObject> fakeViews)
    {
        _animData = new List<ShuffleAnimationData>();
        _fakeViews = fakeViews;
        _cells = cells;
        _field = field;
        float totalDuration;

        // Example: in an 8-column field, centerCol = 8 / 2 - 1 = 3. Cells at or left of it wait |3
        // - col| * 120, and cells right of it wait one step less, so col 5 waits 120 and col 4
        // waits 0, the same as col 3.
        var centerCol = _field.cellCols.Length / 2 - 1;
        var centerRow = _field.cellRows.Length / 2 - 1;
        
        for(int i = 0; i < cells.Count; i++)
        {
            if (_field.cellCols.Length % 2 != 0)
            {
                centerCol--;
            }

            if (_field.cellRows.Length % 2 != 0)
            {
                centerRow--;
            }

            var colDelta = Mathf.Abs(centerCol - cells[i].col) * CELL_DELAY;
            var rowDelta = Mathf.Abs(centerRow - cells[i].row) * CELL_DELAY;

            if (cells[i].col > centerCol)
            {
                colDelta -= CELL_DELAY;
            }

            if (cells[i].row > centerRow)
            {
                rowDelta -= CELL_DELAY;
            }

            // The larger of the two distances sets the delay, so cells start in square rings
            // around the centre.
            var startTime = Mathf.Max(rowDelta, colDelta);
                
            var data1 = new ShuffleAnimationData()
            {
                transform = fakeViews[cells[i]].transform.Find("BrickLayer"),
                destroyOnComplete = true,
                delay = startTime * TIME_SCALE,
                duration = DURATION,
                fromScale = 1f,
                toScale = 1.5f
            };
            _animData.Add(data1);

            var data2 = new ShuffleAnimationData()
            {
                transform = views[cells[i]].transform.Find("BrickLayer")
            };
            
            // Places the real view at its cell's grid position. DoScale then runs while fromScale
            // is still its default 0, which shrinks the brick layer to nothing until its entry
            // runs.
            data2.transform.parent.localPosition = new Vector2(cells[i].col * 1.1f, -cells[i].row * 1.1f);
            DoScale(data2.fromScale, data2.transform);
            
            data2.destroyOnComplete = false;
            // The real view's shrink-back starts exactly when the fake view's pop ends, 200 after
            // the fake's delay, and finishes 400 after that delay.
            data2.delay = DURATION + data1.delay;
            data2.duration = DURATION;
            data2.fromScale = 1.5f;
            data2.toScale = 1f;
            _animData.Add(data2);

            totalDuration = data2.duration + data2.delay;
            if ((int)totalDuration > duration)
            {
                duration = (int)totalDuration;
            }
        }
    }

    public override void Update(int timePassed)
    {
        base.Update(timePassed);
        time += timePassed;

        foreach (var anim in _animData.ToArray())
        {
            if (anim == null)
            {
                continue;
            }
            
            if (time < anim.delay)
            {
                continue;
            }
            
            // Progress within the entry. Example: time 260 with delay 120 gives 140 / 200 = 0.7,
            // so a 1-to-1.5 entry scales to 1.35.
            var normalTime = Mathf.Max(0, time - anim.delay) / anim.duration;

            // A finished entry is snapped to its end state: a fake view is removed together with
            // its parent object, and a real view is activated and set exactly to toScale.
            if (normalTime >= 1)
            {
                if (anim.destroyOnComplete)
                {
                    Object.Destroy(anim.transform.parent.gameObject);
                }
                else
                {
                    anim.transform.gameObject.SetActive(true);
                    DoScale(anim.toScale, anim.transform);
                }
                
                // A finished entry is replaced with null rather than removed; the loop runs over a
                // copy of the list, so it is not broken by the change.
                _animData[_animData.IndexOf(anim)] = null;
                continue;
            }
            
            var scale = anim.fromScale + (anim.toScale - anim.fromScale) * normalTime;
            DoScale(scale, anim.transform);
        }

        if (IsComplete())
        {
            _fakeViews = null;
            _cells = null;
            _animData = null;
            _field = null;
        }
    }

    /// <summary>
    /// Only x and y follow scale; z stays at 1.
    /// </summary>
    private void DoScale(float scale, Transform transform)
    {
        _newScale.x = scale;
        _newScale.y = scale;
        _newScale.z = 1;
        transform.localScale = Vector3.zero + _newScale;
    }
}

class ShuffleAnimationData
{
    public Transform transform;
    public bool destroyOnComplete;
    public float fromScale;
    public float toScale;
    public float delay;
    public float duration;
}
