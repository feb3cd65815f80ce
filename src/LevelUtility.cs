/*
 * Maps field row and column indices to world, screen and canvas positions. Cells are spaced 1.1 ×
 * fieldScale apart, with columns running right and rows running down. The corner methods shift
 * half a cell from the centre, the screen methods project through Camera.main, and
 * CalculateCellCanvasSize measures one cell's width on the current windows canvas.
 */
using UnityEngine;

public class LevelUtility
{
    public LevelUtility() {

    }

    public Vector3 CalculateCellWorldPosition(int row, int col)
    {
        // Example with fieldScale 1: row 2, col 3 gives (3.3, -2.2).
        float x = col * 1.1f * BaseFieldView.fieldScale;
        float y = -1 * row * 1.1f * BaseFieldView.fieldScale;

        return new Vector3(x, y);
    }

    public Vector3 CalculateCellWorldPosition(float row, float col)
    {
        // This float overload accepts fractional indices, such as points between cells.
        float x = col * 1.1f * BaseFieldView.fieldScale;
        float y = -1 * row * 1.1f * BaseFieldView.fieldScale;

        return new Vector3(x, y);
    }

    public Vector3 CalculateCellUpperLeftCornerWorldPosition(int row, int col)
    {
        Vector3 res = CalculateCellWorldPosition(row, col);
        // 0.55 is half the 1.1 spacing, so the result is the cell's upper-left edge.
        res.x -= 0.55f * BaseFieldView.fieldScale;
        res.y += 0.55f * BaseFieldView.fieldScale;
        return res;
    }

    public Vector3 CalculateCellLowerRightCornerWorldPosition(int row, int col)
    {
        Vector3 res = CalculateCellWorldPosition(row, col);
        res.x += 0.55f * BaseFieldView.fieldScale;
        res.y -= 0.55f * BaseFieldView.fieldScale;
        return res;
    }

    public Vector3 CalculateCellUpperLeftCornerScreenPosition(int row, int col)
    {
        Vector3 worldPos = CalculateCellUpperLeftCornerWorldPosition(row, col);
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);

        return screenPos;
    }

    public Vector3 CalculateCellLowerRightCornerScreenPosition(int row, int col)
    {
        Vector3 worldPos = CalculateCellLowerRightCornerWorldPosition(row, col);
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);

        return screenPos;
    }

    public int CalculateCellCanvasSize()
    {
        // The distance between the centres of column 0 and column 1 is one cell width; converting
        // it to int truncates it.
        Vector3 worldPos1 = CalculateCellWorldPosition(0, 0);
        Vector3 worldPos2 = CalculateCellWorldPosition(0, 1);


        Vector2 canvasPos1 = UiCanvasHelper.WorldToCanvasPoint(CanvasRectTransform, worldPos1);
        Vector2 canvasPos2 = UiCanvasHelper.WorldToCanvasPoint(CanvasRectTransform, worldPos2);

        float deltaX = canvasPos2.x - canvasPos1.x;

        return (int)deltaX;
    }

    private RectTransform CanvasRectTransform
    {
        get
        {
            // Looks up the current canvas on every access, so results follow whichever canvas is
            // current.
            Canvas canvas = WindowsManager.Instance.GetCurrentCanvas();
            return canvas.GetComponent<RectTransform>();
        }
    }
}
