/*
 * Piecewise cubic Bézier curve in 2D, sampled by a normalized time from 0 to 1. Dots are added in
 * order with AddDot. FinishConstruction must then be called to split the time range evenly between
 * consecutive dots. After that, GetPointByTime evaluates the segment that the time falls in.
 */
using System.Collections.Generic;
using UnityEngine;

public class Curve2D {

    private List<Dot> _dots;
    private float _segmentTime;
    private Vector2 _finalPoint;

    public Curve2D() {
        _dots = new List<Dot>();
    }

    public void AddDot(float x, float y, float vx, float vy) {
        _dots.Add(new Dot(x, y, vx, vy));
    }

    public void FinishConstruction() {
        // Needs at least two dots. With 5 dots there are 4 segments of 0.25 each.
        _segmentTime = 1f / (_dots.Count - 1);
        _finalPoint = _dots[_dots.Count - 1].point;
    }

    public Vector2 GetPointByTime(float time) {

        // Time 1 or more returns the last dot, so the index numSegment + 1 below stays inside the
        // list.
        if (time >= 1f) {
            return _finalPoint;
        }

        // With 5 dots and time 0.6: 0.6 / 0.25 = 2.4, which gives segment 2 (dots 2 and 3) and
        // local ratio 0.4.
        int numSegment = (int)(time / _segmentTime);
        float ratio = time / _segmentTime - numSegment;
        
        Dot dot1 = _dots[numSegment];
        Dot dot2 = _dots[numSegment + 1];

        float oneMinusRatio = 1f - ratio;
        // ratio2 is 3t(1-t), shared by the two middle Bernstein terms. Ratio 0 yields dot1.point
        // and ratio 1 yields dot2.point.
        float ratio2 = 3f * ratio * oneMinusRatio;

        return oneMinusRatio * oneMinusRatio * oneMinusRatio * dot1.point + 
               ratio2 * oneMinusRatio * dot1.outControlPoint + 
               ratio2 * ratio * dot2.inControlPoint + 
               ratio * ratio * ratio * dot2.point;
    }

    /// <summary>
    /// The control points mirror each other around the point by the velocity (vx, vy). The curve
    /// therefore leaves and enters each dot along the same tangent, and segments join smoothly.
    /// </summary>
    private struct Dot {
        public Vector2 point;
        public Vector2 outControlPoint;
        public Vector2 inControlPoint;

        public Dot(float x, float y, float vx, float vy) {
            this.point = new Vector2(x, y);
            this.outControlPoint = new Vector2(x + vx, y + vy);
            this.inControlPoint = new Vector2(x - vx, y - vy);
        }
    }
}
