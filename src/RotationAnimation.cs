/*
 * Moves the bricks around an epicenter one step along the ring of eight neighbouring cells. Init
 * stores each target cell's view, the epicenter's position and _indexes, which holds each view's
 * slot in _angles, and then sets a fixed 599-unit timeline. Update adds the elapsed time and calls
 * the current phase through _currentPhase. Phase 1 pushes the views onto a shared circle, phase 2
 * turns each one to the angle of the next entry in _indexes, and phase 3 moves each one off the
 * circle onto its new cell. Each phase's Init method fills the AnimationData from the views'
 * positions just before that phase starts.
 */
using PFExtensions;
using System.Collections.Generic;
using UnityEngine;

public class RotationAnimation : BaseFieldAnimation
{
    private List<AnimationData> _data;
    private float _centerX;
    private float _centerY;

    public const int SHIFT_PHASE_DURATION = 120;
    public const float SHIFT_RATIO = 0.5f;
    private int _phase2Duration;
    private int _phase2StartTime;
    private int _phase3StartTime;

    private List<GameObject> _views;
    private List<AnimationData> _animData;
    private float _radius;
    private System.Action _currentPhase;
    private bool _hasSmallRadius;

    /// <summary>
    /// Direction of each of the eight neighbour slots, starting straight up and going clockwise.
    /// Even slots are orthogonal neighbours 1.1 units from the centre; odd slots are diagonal
    /// neighbours 1.1 * sqrt(2) ≈ 1.556 away.
    /// </summary>
    private readonly List<float> _angles = new List<float>()
    {
        Mathf.PI / 2, 
        Mathf.PI / 4, 
        0, 
        -Mathf.PI / 4, 
        -Mathf.PI / 2, 
        -Mathf.PI * 3 / 4, 
        Mathf.PI, 
        Mathf.PI * 3 / 4
    };
    
    /// <summary>
    /// _indexes[i] is the slot of target cell i. Its order also sets the destination of each view:
    /// view i moves to the slot of entry i + 1, wrapping around.
    /// </summary>
    private List<int> _indexes;
    private List<Transform> _parents;
    private List<CellData> _targetCells;
    private Dictionary<CellData, CellView> _viewsByCell;

    public void Init(CellData epicenter, List<int> indexes, List<CellData> targetCells, Dictionary<BrickData, BrickView> viewsByBrick, Dictionary<CellData, CellView> viewsByCell)
    {
        _viewsByCell = viewsByCell;
        _targetCells = targetCells;
        _indexes = indexes;
        // Timeline: phase 1 runs from 0 to 120, phase 2 from 120 to 479 (599 - 2 * 120 = 359
        // long), and phase 3 from 479 to 599.
        duration = 599;

        _centerX = epicenter.col * 1.1f;
        _centerY = epicenter.row * 1.1f;
        // Halfway between the orthogonal and diagonal distances: 1.1 * (sqrt(2) - (sqrt(2) - 1) /
        // 2) ≈ 1.328, the mean of 1.1 and 1.556. Both kinds of slot therefore need a shift of the
        // same size to reach the circle.
        _radius = Mathf.Sqrt(2) * 1.1f - (Mathf.Sqrt(2) - 1) / 2 * 1.1f;

        _views = new List<GameObject>();
        _parents = new List<Transform>();
        _animData = new List<AnimationData>();
        
        for (int i = 0; i < targetCells.Count; i++)
        {
            // A fog-covered cell gets an entry with no view, which keeps _views and _animData
            // aligned with _indexes by position while that slot is skipped wherever positions are
            // written.
            if (targetCells[i].hasFog)
            {
                var fogView = viewsByCell[targetCells[i]];
                var animationData = new AnimationData();
                
                _views.Add(animationData.view);
                _animData.Add(new AnimationData());
            }
            else
            {
                var animationData = new AnimationData()
                {
                    view = viewsByBrick[targetCells[i].fixedBrick].gameObject
                };
                
                _views.Add(animationData.view);
                _animData.Add(animationData);   
            }

            if (_views[i] != null)
            {
                _parents.Add(_views[i].transform.parent);
            }
        }

        // _hasSmallRadius is set true right here, so the conditionals below reduce to the
        // three-phase timeline starting with phase 1.
        _hasSmallRadius = true;
        _phase2Duration = _hasSmallRadius ? duration - SHIFT_PHASE_DURATION * 2 : duration;
        _currentPhase = _hasSmallRadius ? new System.Action(UpdatePhase1) : new System.Action(UpdatePhase2);
        _phase2StartTime = _hasSmallRadius ? SHIFT_PHASE_DURATION : 0;
        _phase3StartTime = duration - SHIFT_PHASE_DURATION;

        if (_hasSmallRadius)
        {
            InitBeforePhase1();
        }
    }
    
    /// <summary>
    /// Phases change only inside the phase methods, so a single large timePassed step goes straight
    /// to FinishAnimation once time reaches duration.
    /// </summary>
    public override void Update(int timePassed)
    {
        time += timePassed;
        _currentPhase();
    }

    private void InitBeforePhase1()
    {
        for (int i = 0; i < _indexes.Count; i++)
        {
            if (_views[i] == null)
            {
                continue;   
            }
            
            var anim = _animData[i];
            var angle = _angles[_indexes[i]];

            anim.fromX = _views[i].transform.position.x;
            anim.fromY = _views[i].transform.position.y;
            
            // The shift is (sqrt(2) - 1) * 1.1 * 0.5 ≈ 0.228 along the slot's direction. It points
            // outward for orthogonal slots (1.1 + 0.228 ≈ 1.328) and inward for diagonal slots
            // (1.556 - 0.228 ≈ 1.328), so every view lands on _radius.
            var shiftDirModifier = _indexes[i] % 2 == 0 ? SHIFT_RATIO : -SHIFT_RATIO;
            anim.toX = anim.fromX + Mathf.Cos(angle) * (Mathf.Sqrt(2) - 1) * 1.1f * shiftDirModifier;
            anim.toY = anim.fromY + Mathf.Sin(angle) * (Mathf.Sqrt(2) - 1) * 1.1f * shiftDirModifier;
        }
    }

    private void UpdatePhase1()
    {
        // Clamping to the phase length makes the last frame land exactly on toX/toY, even when
        // time has run past 120.
        var localTime = Mathf.Min(time, SHIFT_PHASE_DURATION);
        
        for (int i = 0; i < _indexes.Count; i++)
        {
            if (_views[i] == null)
            {
                continue;
            }

            var anim = _animData[i];
            _views[i].transform.position = new Vector3(
                PFExtension.LinearInterp(0, anim.fromX, SHIFT_PHASE_DURATION, anim.toX, localTime),
                PFExtension.LinearInterp(0, anim.fromY, SHIFT_PHASE_DURATION, anim.toY, localTime));
        }

        if (time >= duration)
        {
            FinishAnimation();
        } 
        else if (time >= SHIFT_PHASE_DURATION) 
        {
            // The switch takes effect on the next Update, when phase 2 first writes positions.
            InitBeforePhase2();
            _currentPhase = UpdatePhase2;
        }
    }

    private void InitBeforePhase2()
    {
        for (int i = 0; i < _indexes.Count; i++)
        {
            var anim = _animData[i];
            var fromAngle = _angles[_indexes[i]];
            // A non-negative delta has 2π taken off the target angle, so every view turns toward
            // smaller angles, which is clockwise. Example: slot 5 (-3π/4) to slot 6 (π) gives
            // delta 7π/4, so toAngle becomes -π, a turn of π/4.
            var toAngle = _angles[_indexes[(i + 1) % _indexes.Count]];
            var delta = toAngle - fromAngle;
            
            toAngle = delta < 0 ? toAngle : toAngle - Mathf.PI * 2;

            anim.fromAngle = _angles[_indexes[i]];
            anim.toAngle = toAngle;
        }
    }

    private void UpdatePhase2()
    {
        var localTime = Mathf.Min(time, _phase2StartTime + _phase2Duration);

        for (int i = 0; i < _indexes.Count; i++)
        {
            var anim = _animData[i];

            float angle = PFExtension.LinearInterp(
                _phase2StartTime,
                anim.fromAngle,
                _phase2StartTime + _phase2Duration,
                anim.toAngle,
                localTime
            );

            if (_views[i] != null)
            {
                // Rows grow downward while world y grows upward, hence -_centerY.
                _views[i].transform.position = new Vector3(
                    _centerX + Mathf.Cos(angle) * _radius,
                    -_centerY + Mathf.Sin(angle) * _radius
                );
            }
        }

        if (time >= duration)
        {
            FinishAnimation();
        }
        else if (time >= _phase2StartTime + _phase2Duration)
        {
            if (_hasSmallRadius)
            {
                InitBeforePhase3();
                _currentPhase = UpdatePhase3;
            }
            else
            {
                FinishAnimation();
            }
        }
    }

    private void InitBeforePhase3()
    {
        for (int i = 0; i < _indexes.Count; i++)
        {
            if (_views[i] == null)
            {
                continue;            
            }
            
            // Uses the destination slot reached in phase 2 and applies phase 1's shift in reverse,
            // so orthogonal destinations come in to 1.1 and diagonal ones go out to 1.556.
            var shiftDirModifier = _indexes[(i + 1) % _indexes.Count] % 2 == 0 ? SHIFT_RATIO : -SHIFT_RATIO;
            var anim = _animData[i];
            var angle = _angles[_indexes[(i + 1) % _indexes.Count]];

            anim.fromX = _views[i].transform.position.x;
            anim.fromY = _views[i].transform.position.y;
            anim.toX = anim.fromX - Mathf.Cos(angle) * ((float)System.Math.Sqrt(2) - 1) * 1.1f * shiftDirModifier;
            anim.toY = anim.fromY - Mathf.Sin(angle) * ((float)System.Math.Sqrt(2) - 1) * 1.1f * shiftDirModifier;
        }
    }

    private void UpdatePhase3()
    {
        var localTime = Mathf.Min(time, duration);

        for (int i = 0; i < _indexes.Count; i++)
        {
            if (_views[i] == null)
            {
                continue;
            }
            
            var anim = _animData[i];
            _views[i].transform.position = new Vector3(
                PFExtension.LinearInterp(_phase3StartTime, anim.fromX, duration, anim.toX, localTime),
                PFExtension.LinearInterp(_phase3StartTime, anim.fromY, duration, anim.toY, localTime));
        }
        
        if (time >= duration)
        {
            FinishAnimation();
        }
    }

    private void FinishAnimation()
    {
        Cleanup();
    }

    /// <summary>
    /// Drops the references to views and lookups; _animData, _indexes and _currentPhase are kept.
    /// </summary>
    private void Cleanup()
    {
        _parents = null;
        _views = null;
        _targetCells = null;
        _viewsByCell = null;
    }
}

/// <summary>
/// Per-view motion values: fromX/fromY/toX/toY hold the straight shifts of phases 1 and 3, and
/// fromAngle/toAngle hold the arc of phase 2.
/// </summary>
public class AnimationData
{
    public float fromX;
    public float fromY;
    public float toX;
    public float toY;
    public float toAngle;
    public float fromAngle;
    public float fromRadius;
    public float toRadius;
    public float duration;
    public GameObject view;
}
