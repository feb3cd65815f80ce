/*
 * Draws the outline of a power-up's area by sending two effect objects around its edge. The
 * constructor makes two plain and two color-bomb effect objects under the given layer, hides them,
 * and finds the enabled field's edges once. ShowSquare, ShowCross and ShowSuperLine each build a
 * closed list of corner points in the layer's local space and clamp them to those edges. They
 * place the two objects at opposite points and start Move on each, which loops one tween per leg
 * until Hide clears _needPlay and kills the shared sequence. Cells are 1.1 units apart, so a
 * cell's left edge is col * 1.1 - 0.55 and its top edge is -row * 1.1 + 0.55.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

public class PowerAreaAnimation
{
    private Transform _layer;

    private Sequence _sequence;

    /// <summary>
    /// Gate that Move checks before each new leg; the Show methods set it and Hide clears it, which
    /// is what ends the otherwise endless loop.
    /// </summary>
    private bool _needPlay;

    private GameObject _anim1;

    private GameObject _anim2;

    private GameObject _colorBombAnim1;

    private GameObject _colorBombAnim2;

    /// <summary>
    /// Edges of the enabled cells, found once in the constructor. Rows grow downward while y grows
    /// upward, so yMin holds the top edge (the larger value) and yMax holds the bottom edge.
    /// </summary>
    private FieldBounds _fieldBounds;

    /// <summary>
    /// Seconds of tween per unit of distance, so every leg moves at the same speed of 20 units per
    /// second.
    /// </summary>
    private const float DURATION_MULTIPLIER = 0.05f;

    private struct FieldBounds
    {
        public float xMin;
        public float xMax;
        public float yMin;
        public float yMax;

        public FieldBounds(float xMin, float xMax, float yMin, float yMax)
        {
            this.xMin = xMin;
            this.xMax = xMax;
            this.yMin = yMin;
            this.yMax = yMax;
        }
    }

    public PowerAreaAnimation(Transform layer, CellData[] fieldCells)
    {
        _layer = layer;
        
        // Two copies of each effect exist so that two can run at once from opposite points of the
        // outline; all stay inactive until a Show call.
        var powerVFXPrefab = Resources.Load<GameObject>("powerVFX");
        _anim1 = Object.Instantiate(powerVFXPrefab, _layer);
        _anim1.SetActive(false);
        _anim2 = Object.Instantiate(powerVFXPrefab, _layer);
        _anim2.SetActive(false);
        var colorBombPowerVFXPrefab = Resources.Load<GameObject>("colorBombPowerVFX");
        _colorBombAnim1 = Object.Instantiate(colorBombPowerVFXPrefab, _layer);
        _colorBombAnim1.SetActive(false);
        _colorBombAnim2 = Object.Instantiate(colorBombPowerVFXPrefab, _layer);
        _colorBombAnim2.SetActive(false);
        
        _sequence = DOTween.Sequence();
        CalculateFieldBounds(fieldCells);
    }

    /// <summary>
    /// Finds the enabled cells with the smallest and largest column and row, ignoring disabled
    /// cells. At least one cell must be enabled, because the edges below are read from those cells.
    /// </summary>
    private void CalculateFieldBounds(CellData[] fieldCells)
    {
        CellData minCol = null;
        CellData maxCol = null;
        CellData minRow = null;
        CellData maxRow = null;

        foreach (var cell in fieldCells)
        {
            if (cell.isEnabled)
            {
                if (minCol == null || cell.col < minCol.col)
                {
                    minCol = cell;
                }

                if (maxCol == null || cell.col > maxCol.col)
                {
                    maxCol = cell;
                }

                if (minRow == null || cell.row < minRow.row)
                {
                    minRow = cell;
                }

                if (maxRow == null || cell.row > maxRow.row)
                {
                    maxRow = cell;
                }
            }
        }

        // Example: enabled columns 0 to 7 give xMin = -0.55 and xMax = 8 * 1.1 - 0.55 = 8.25; rows
        // 0 to 8 give yMin = 0.55 and yMax = -9 * 1.1 + 0.55 = -9.35.
        float xMin = minCol.col * 1.1f - 0.55f;
        float xMax = (maxCol.col + 1) * 1.1f - 0.55f;
        float yMin = -minRow.row * 1.1f + 0.55f;
        float yMax = -(maxRow.row + 1) * 1.1f + 0.55f;

        _fieldBounds = new FieldBounds(xMin, xMax, yMin, yMax);
    }

    /// <summary>
    /// Outlines the 5 by 5 block centred on the cell (r = 2), cut back to the field's edges.
    /// </summary>
    public void ShowSquare(CellData cell)
    {
        _sequence = DOTween.Sequence();
            
        _needPlay = true;
        _anim1.SetActive(true);
        _anim2.SetActive(true);
        
        var r = 2;

        // Example: col 1 gives xMin = -1 * 1.1 - 0.55 = -1.65, which FixedX raises to the field's
        // left edge, so near a border the square shrinks instead of leaving the field.
        float xMin = (cell.col - r) * 1.1f - 0.55f;
        float xMax = (cell.col + r + 1) * 1.1f - 0.55f;
        float yMin = -(cell.row - r) * 1.1f + 0.55f;
        float yMax = -(cell.row + r + 1) * 1.1f + 0.55f;

        xMin = FixedX(xMin);
        xMax = FixedX(xMax);
        yMin = FixedY(yMin);
        yMax = FixedY(yMax);

        // Corners run top-left, top-right, bottom-right, bottom-left. The first object starts
        // top-left heading for index 1 and the second starts bottom-right heading for index 3, so
        // both travel the same way, half a loop apart.
        List<Vector3> list = new List<Vector3>();
        list.Add(new Vector3(xMin, yMin));
        list.Add(new Vector3(xMax, yMin));
        list.Add(new Vector3(xMax, yMax));
        list.Add(new Vector3(xMin, yMax));
        _anim1.transform.localPosition = list[0];
        _anim2.transform.localPosition = list[2];

        Move(_anim1.transform, list, 1);
        Move(_anim2.transform, list, 3);
    }


    /// <summary>
    /// Outlines a plus shape made of the cell and its four orthogonal neighbours, using either the
    /// plain or the color-bomb pair of effect objects.
    /// </summary>
    public void ShowCross(CellData cell, bool useColorBombVFX = false)
    {
        _sequence = DOTween.Sequence();
            
        _needPlay = true;
        
        // The x values are the left edges of columns col-1, col, col+1 and col+2, so x1Min..xMax
        // spans the centre column and xMin..x1Max spans the horizontal arm; the y values do the
        // same for rows. x1Min and y1Min are the cell's own edges and are not clamped.
        float xMin = (cell.col - 1) * 1.1f - 0.55f;
        float x1Min = (cell.col) * 1.1f - 0.55f;
        float xMax = (cell.col + 1) * 1.1f - 0.55f;
        float x1Max = (cell.col + 2) * 1.1f - 0.55f;
        float yMin = -(cell.row - 1) * 1.1f + 0.55f;
        float y1Min = -(cell.row) * 1.1f + 0.55f;
        float yMax = -(cell.row + 1) * 1.1f + 0.55f;
        float y1Max = -(cell.row + 2) * 1.1f + 0.55f;

        xMin = FixedX(xMin);
        xMax = FixedX(xMax);
        x1Max = FixedX(x1Max);
        yMin = FixedY(yMin);
        yMax = FixedY(yMax);
        y1Max = FixedY(y1Max);

        // The twelve corners of the plus, starting at the top arm's top-left corner, going around
        // the outline, and ending at the inner corner beside the start.
        List<Vector3> list = new List<Vector3>();
        list.Add(new Vector3(x1Min, yMin));
        list.Add(new Vector3(xMax, yMin));
        list.Add(new Vector3(xMax, y1Min));
        list.Add(new Vector3(x1Max, y1Min));
        list.Add(new Vector3(x1Max, yMax));
        list.Add(new Vector3(xMax, yMax));
        list.Add(new Vector3(xMax, y1Max));
        list.Add(new Vector3(x1Min, y1Max));
        list.Add(new Vector3(x1Min, yMax));
        list.Add(new Vector3(xMin, yMax));
        list.Add(new Vector3(xMin, y1Min));
        list.Add(new Vector3(x1Min, y1Min));

        GameObject obj1, obj2;

        if (useColorBombVFX)
        {
            obj1 = _colorBombAnim1;
            obj2 = _colorBombAnim2;
        }
        else
        {
            obj1 = _anim1;
            obj2 = _anim2;
        }
        
        obj1.SetActive(true);
        obj2.SetActive(true);
        
        // Points 0 and 6 are half of the 12-point loop apart, so the two objects circle opposite
        // each other.
        obj1.transform.localPosition = list[0];
        obj2.transform.localPosition = list[6];

        Move(obj1.transform, list, 1);
        Move(obj2.transform, list, 7);
    }
    

    /// <summary>
    /// Outlines a band three cells wide through the cell that runs the full height or width of the
    /// field. cell.fixedBrick.State must be a LineBrickState, and its isVertical flag picks the
    /// direction.
    /// </summary>
    public void ShowSuperLine(CellData cell)
    {
        _sequence = DOTween.Sequence();
            
        _needPlay = true;
        _anim1.SetActive(true);
        _anim2.SetActive(true);

        float xMin;
        float xMax;
        float yMin;
        float yMax;
        
        if ((cell.fixedBrick.State as LineBrickState).isVertical)
        {
            // Vertical band: columns col-1 to col+1, clamped on x; the top and bottom come
            // straight from the field edges.
            xMin = (cell.col - 1) * 1.1f - 0.55f;
            xMax = (cell.col + 2) * 1.1f - 0.55f;
            yMin = _fieldBounds.yMin;
            yMax = _fieldBounds.yMax;
            
            xMin = FixedX(xMin);
            xMax = FixedX(xMax);
        }
        else
        {
            xMin = _fieldBounds.xMin;
            xMax = _fieldBounds.xMax;
            yMin = -(cell.row - 1) * 1.1f + 0.55f;
            yMax = -(cell.row + 2) * 1.1f + 0.55f;

            yMin = FixedY(yMin);
            yMax = FixedY(yMax);
        }

        List<Vector3> list = new List<Vector3>();
        list.Add(new Vector3(xMin, yMin));
        list.Add(new Vector3(xMax, yMin));
        list.Add(new Vector3(xMax, yMax));
        list.Add(new Vector3(xMin, yMax));
        _anim1.transform.localPosition = list[0];
        _anim2.transform.localPosition = list[2];

        Move(_anim1.transform, list, 1);
        Move(_anim2.transform, list, 3);
    }

    private float FixedX(float x)
    {
        return Math.Min(Math.Max(x, _fieldBounds.xMin), _fieldBounds.xMax);
    }

    /// <summary>
    /// The bounds appear in the opposite order to FixedX because yMax is the lower value.
    /// </summary>
    private float FixedY(float y)
    {
        return Math.Min(Math.Max(y, _fieldBounds.yMax), _fieldBounds.yMin);
    }

    /// <summary>
    /// _needPlay is cleared before the sequence is killed with completion, so any completion
    /// callback that reaches Move returns at once instead of queueing another leg. Both pairs are
    /// hidden because either one may have been shown.
    /// </summary>
    public void Hide()
    {
        _needPlay = false;
        _sequence.Kill(true);
        
        _anim1.SetActive(false);
        _anim2.SetActive(false);
        _colorBombAnim1.SetActive(false);
        _colorBombAnim2.SetActive(false);
    }
    
    /// <summary>
    /// Tweens anim from its current local position to list[index]. On completion it calls itself
    /// with the next index, wrapping from the last point back to 0, so the path repeats around the
    /// outline. Example: one 5.5-unit side of the 5 by 5 square takes 5.5 * 0.05 = 0.275 s.
    /// </summary>
    private void Move(Transform anim, List<Vector3> list, int index)
    {
        if (!_needPlay) {
            return;
        }
        float distance = Vector3.Distance(anim.transform.localPosition, list[index]);
        float duration = distance * DURATION_MULTIPLIER;
        _sequence.Insert(0.0f, anim.transform.DOLocalMove(list[index], duration).OnComplete(() =>
        {
            if (index + 1 < list.Count)
            {
                Move(anim.transform, list, index + 1);
            }
            else
            {
                Move(anim.transform, list, 0);
            }
        }));
    }
}
