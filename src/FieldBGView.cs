/*
 * Builds the static background of the playing field from prefab instances: checkerboard tiles
 * under enabled cells, plus border lines, outer corners and inner corners along the edge of the
 * enabled area. Init must supply the FieldData before Load. Load instantiates every piece as a
 * child of this transform and, one frame later, caches all child SpriteRenderers.
 * SetTintToChildren and Clear work only on that cache, so tinting does nothing until it is filled.
 * Cells sit 1.1 units apart, with columns running along +x and rows along -y.
 */
using DG.Tweening;
using UnityEngine;

public class FieldBGView : MonoBehaviour {

    /// <summary>
    /// Extra distance beyond half a cell (0.55) at which border lines sit from the cell centre,
    /// giving 0.59 in total.
    /// </summary>
    private const float LINE_OFFSET = .04f;

    private const float CORNER_OUT_OFFSET = -.003f;
    private const float CORNER_IN_OFFSET = -.11f;

    /// <summary>
    /// X scale of a line that spans a full cell side. Each end taken by an outer corner subtracts
    /// LINE_OUTER_SHRINK_SCALE: 12.21 becomes 11.34 for one end and 10.47 for both.
    /// </summary>
    private const float LINE_BASE_SCALE = 12.21f;

    private const float LINE_OUTER_SHRINK_SCALE = .87f;
    /// <summary>
    /// Shift applied to a line shortened at one end only, moving it toward its unshortened end.
    /// </summary>
    private const float LINE_OUTER_SHRINK_OFFSET = .04f;

    private enum CornerPos {
        TopLeft, TopRight, BottomRight, BottomLeft
    }
    private enum LinePos {
        Top, Left, Right, Bottom
    }
    /// <summary>
    /// Names which end of a line an outer corner takes. Ends are read clockwise around the cell:
    /// top runs left to right, right runs top to bottom, bottom runs right to left, and left runs
    /// bottom to top.
    /// </summary>
    private enum LineShrink {
        None, Left, Right, Both
    }

    private FieldData _field;

    [SerializeField]
    private GameObject _cellBgOdd;
    [SerializeField]
    private GameObject _cellBgEven;
    [SerializeField]
    private GameObject _line;
    [SerializeField]
    private GameObject _cornerIn;
    [SerializeField]
    private GameObject _cornerOut;

    /// <summary>
    /// Filled one frame after Load and set to null by Clear.
    /// </summary>
    private SpriteRenderer[] _bgChildren;

    public void Init(FieldData field) {
        _field = field;
    }

    /// <summary>
    /// Walks a fixed grid of 9 rows and 13 columns; GetCell with checkLimits returns null or a cell
    /// for every position in that grid.
    /// </summary>
    public void Load() {        
        // The flag flips at every grid position, whether or not a tile is drawn. Because a row has
        // 13 columns, an odd count, the parity carries into the next row. Position (0,0) gets the
        // odd tile, (0,1) the even one, and (1,0), after 13 flips, the even one, which forms a
        // checkerboard.
        bool hasCellBackground = false;
        //draw cell bgs
        for (int row = 0; row <= 8; row++) {
            for (int col = 0; col <= 12; col++) {
                TryDrawCellBorder(row, col);
                DrawCellBg(row, col, hasCellBackground);
                hasCellBackground = !hasCellBackground;
            }
        }

        // The renderer cache is filled one frame after drawing, through MainBehavior.
        MainBehavior.Instance.InvokeAfterWaitFrame(LoadChildren, 1);
    }

    private void LoadChildren() {
        _bgChildren = transform.GetComponentsInChildren<SpriteRenderer>();
    }

    public void SetTintToChildren(Color targetColor) {
        if (_bgChildren == null) {
            return;
        }


        // Entries may already be destroyed; Unity's null comparison skips them.
        foreach (var child in _bgChildren) {
            if (child != null) {
                child.color = targetColor;
            }
        }
    
    }

    /// <summary>
    /// A neighbour counts as open when it is missing or disabled. An enabled cell draws a line on
    /// each open side and an outer corner wherever both sides and the diagonal between them are
    /// open. A disabled cell draws an inner corner wherever both sides and the diagonal are
    /// enabled, which marks a concave bend of the enabled area.
    /// </summary>
    private void TryDrawCellBorder(int row, int col) {        
        CellData cell = _field.GetCell(row, col, checkLimits: true);
        if (cell == null) {
            return;
        }

        bool top = cell.topCell == null || !cell.topCell.isEnabled;
        bool left = cell.leftCell == null || !cell.leftCell.isEnabled; ;
        bool right = cell.rightCell == null || !cell.rightCell.isEnabled; ;
        bool bottom = cell.bottomCell == null || !cell.bottomCell.isEnabled; ;
        bool topLeft = cell.topLeftCell == null || !cell.topLeftCell.isEnabled;
        bool topRight = cell.topRightCell == null || !cell.topRightCell.isEnabled;
        bool bottomRight = cell.bottomRightCell == null || !cell.bottomRightCell.isEnabled;
        bool bottomLeft = cell.bottomLeftCell == null || !cell.bottomLeftCell.isEnabled;

        if (cell.isEnabled) {
            // For example, an isolated enabled cell has all eight neighbours open: it gets four
            // outer corners, and each of its four lines is shortened at both ends.
            bool needTopLeftCorner = left && top && topLeft;
            bool needTopRightCorner = right && top && topRight;
            bool needBottomRightCorner = right && bottom && bottomRight;
            bool needBottomLeftCorner = left && bottom && bottomLeft;
            
            if (needTopLeftCorner) DrawOuterCorner(row, col, CornerPos.TopLeft);
            if (needTopRightCorner) DrawOuterCorner(row, col, CornerPos.TopRight);
            if (needBottomRightCorner) DrawOuterCorner(row, col, CornerPos.BottomRight);
            if (needBottomLeftCorner) DrawOuterCorner(row, col, CornerPos.BottomLeft);

            // Each line gets the corner flags of its two ends in clockwise order, so
            // GetLineShrink's left end is the line's start.
            if (top) DrawLine(row, col, LinePos.Top, GetLineShrink(needTopLeftCorner, needTopRightCorner));
            if (left) DrawLine(row, col, LinePos.Left, GetLineShrink(needBottomLeftCorner, needTopLeftCorner));
            if (right) DrawLine(row, col, LinePos.Right, GetLineShrink(needTopRightCorner, needBottomRightCorner));
            if (bottom) DrawLine(row, col, LinePos.Bottom, GetLineShrink(needBottomRightCorner, needBottomLeftCorner));
        } else {

            bool needTopLeftInnerCorner = !(left || top || topLeft);
            bool needTopRightInnerCorner = !(right || top || topRight);
            bool needBottomRightInnerCorner = !(right || bottom || bottomRight);
            bool needBottomLeftInnerCorner = !(left || bottom || bottomLeft);

            if (needTopLeftInnerCorner) DrawInnerCorner(row, col, CornerPos.TopLeft);
            if (needTopRightInnerCorner) DrawInnerCorner(row, col, CornerPos.TopRight);
            if (needBottomRightInnerCorner) DrawInnerCorner(row, col, CornerPos.BottomRight);
            if (needBottomLeftInnerCorner) DrawInnerCorner(row, col, CornerPos.BottomLeft);
        }
    }

    /// <summary>
    /// The line prefab is drawn as a top edge, and the other sides are rotated about z from it. The
    /// long offset (0.59) moves the line off the centre across the side. The short offset moves it
    /// along the side, with its sign flipped per side so it follows the clockwise direction. For
    /// example, a top line of cell (2,3) shortened on the left lands at x = 3.3 + 0.04 = 3.34 and y
    /// = -2.2 + 0.59 = -1.61.
    /// </summary>
    private void DrawLine(int row, int col, LinePos position, LineShrink shrink) {
        GameObject line = Instantiate(_line);
        line.transform.parent = transform;

        float scale = LINE_BASE_SCALE;
        if (shrink == LineShrink.Left || shrink == LineShrink.Right) {
            scale -= LINE_OUTER_SHRINK_SCALE;
        } else if (shrink == LineShrink.Both) {
            scale -= LINE_OUTER_SHRINK_SCALE * 2f;
        }
        line.transform.localScale = new Vector3(scale, 1f, 1f);

        if (position == LinePos.Left) {
            line.transform.Rotate(Vector3.forward * 90f);
        } else if (position == LinePos.Right) {
            line.transform.Rotate(Vector3.back * 90f);
        } else if (position == LinePos.Bottom) {
            line.transform.Rotate(Vector3.back * 180f);
        }

        Vector3 linePosition = new Vector3(col * 1.1f, -1 * row * 1.1f);
        float longOffset = 1.1f / 2f + LINE_OFFSET;
        float shortOffset = 0f;
        if (shrink == LineShrink.Left) {
            shortOffset = LINE_OUTER_SHRINK_OFFSET;
        } else if (shrink == LineShrink.Right) {
            shortOffset = -LINE_OUTER_SHRINK_OFFSET;
        }
        if (position == LinePos.Top) {
            line.transform.localPosition = new Vector3(linePosition.x + shortOffset, linePosition.y + longOffset, linePosition.z);
        } else if (position == LinePos.Left) {
            line.transform.localPosition = new Vector3(linePosition.x - longOffset, linePosition.y + shortOffset, linePosition.z);
        } else if (position == LinePos.Right) {
            line.transform.localPosition = new Vector3(linePosition.x + longOffset, linePosition.y - shortOffset, linePosition.z);
        } else if (position == LinePos.Bottom) {
            line.transform.localPosition = new Vector3(linePosition.x - shortOffset, linePosition.y - longOffset, linePosition.z);
        }
    }

    /// <summary>
    /// Uses the same rotation scheme as DrawLine, and places the corner 0.547 diagonally from the
    /// cell centre toward its corner.
    /// </summary>
    private void DrawOuterCorner(int row, int col, CornerPos position) {
        GameObject corner = Instantiate(_cornerOut);
        corner.transform.parent = transform;

        if (position == CornerPos.TopRight) {
            corner.transform.Rotate(Vector3.back * 90f);
        } else if (position == CornerPos.BottomRight) {
            corner.transform.Rotate(Vector3.back * 180f);
        } else if (position == CornerPos.BottomLeft) {
            corner.transform.Rotate(Vector3.forward * 90f);
        }

        Vector3 linePosition = new Vector3(col * 1.1f, -1 * row * 1.1f);

        float offset = 0.547f;
        if (position == CornerPos.TopLeft) {
            corner.transform.localPosition = new Vector3(linePosition.x - offset, linePosition.y + offset, linePosition.z);
        }
        if (position == CornerPos.TopRight) {
            corner.transform.localPosition = new Vector3(linePosition.x + offset, linePosition.y + offset, linePosition.z);
        }
        if (position == CornerPos.BottomRight) {
            corner.transform.localPosition = new Vector3(linePosition.x + offset, linePosition.y - offset, linePosition.z);
        }
        if (position == CornerPos.BottomLeft) {
            corner.transform.localPosition = new Vector3(linePosition.x - offset, linePosition.y - offset, linePosition.z);
        }
    }

    /// <summary>
    /// Mirrors DrawOuterCorner, but uses the inner-corner prefab and a diagonal offset of 0.44.
    /// </summary>
    private void DrawInnerCorner(int row, int col, CornerPos position) {
        GameObject corner = Instantiate(_cornerIn);
        corner.transform.parent = transform;

        if (position == CornerPos.TopRight) {
            corner.transform.Rotate(Vector3.back * 90f);
        } else if (position == CornerPos.BottomRight) {
            corner.transform.Rotate(Vector3.back * 180f);
        } else if (position == CornerPos.BottomLeft) {
            corner.transform.Rotate(Vector3.forward * 90f);
        }

        Vector3 linePosition = new Vector3(col * 1.1f, -1 * row * 1.1f);

        float offset = 0.44f;
        if (position == CornerPos.TopLeft) {
            corner.transform.localPosition = new Vector3(linePosition.x - offset, linePosition.y + offset, linePosition.z);
        }
        if (position == CornerPos.TopRight) {
            corner.transform.localPosition = new Vector3(linePosition.x + offset, linePosition.y + offset, linePosition.z);
        }
        if (position == CornerPos.BottomRight) {
            corner.transform.localPosition = new Vector3(linePosition.x + offset, linePosition.y - offset, linePosition.z);
        }
        if (position == CornerPos.BottomLeft) {
            corner.transform.localPosition = new Vector3(linePosition.x - offset, linePosition.y - offset, linePosition.z);
        }
    }

    /// <summary>
    /// isEven receives Load's alternating flag. The tile is skipped for a disabled cell or one with
    /// a transparent body, while Load still advances the parity.
    /// </summary>
    private void DrawCellBg(int row, int col, bool isEven) {
        if (TestFieldHasEnabledCell(row, col)) {
            GameObject bg = isEven ? Instantiate(_cellBgEven) : Instantiate(_cellBgOdd);
            bg.transform.parent = transform;
            bg.transform.localPosition = new Vector3(col * 1.1f, -1 * row * 1.1f);
        }
    }

    private bool TestFieldHasEnabledCell(int row, int col) {
        var cell = _field.GetCell(row, col, checkLimits: true);
        return cell != null && cell.isEnabled && !cell.hasTransparentBody;
    }

    private LineShrink GetLineShrink(bool needLeft, bool needRight) {
        if (!needLeft && !needRight) {
            return LineShrink.None;
        }
        if (needLeft && !needRight) {
            return LineShrink.Left;
        }
        if (!needLeft && needRight) {
            return LineShrink.Right;
        }
        return LineShrink.Both;
    }

    /// <summary>
    /// Destroys the GameObject of every cached renderer and drops the cache. The cache must already
    /// be filled, one frame after Load, because iterating a null array throws.
    /// </summary>
    public void Clear() {

        foreach (var child in _bgChildren) {
            Destroy(child.gameObject);
        }

        _bgChildren = null;

    }

}
