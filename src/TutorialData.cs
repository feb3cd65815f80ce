/*
 * Holds plain data records describing tutorial steps, with no behaviour of their own. ClickData
 * describes a click step: the UI element name, bubble text, highlighted area, hider mask type,
 * where the pointer sits, and whether the pointer and hider are shown. MatchGemsData describes a
 * gem-swap step on the board: the cell areas, the two swap cells, a target cell, the orientation
 * and display flags. RectOfCells pairs an upper-left and a lower-right cell.
 */
using UnityEngine;

    public class ClickData
    {
        public string uiElementName;

        public string bubbleText;
        public WorldMaskData highlightedArea;
        public Hider.MaskType hiderMaskType;

        /// <summary>
        /// Unless set otherwise, the pointer sits at the upper-left of the target, flipped Right,
        /// in Close mode.
        /// </summary>
        public ObjectSide pointerTargetSide = ObjectSide.UpperLeft;
        public ObjectFlipMode pointerFlipMode = ObjectFlipMode.Right;
        public ObjectPositionMode pointerPosMode = ObjectPositionMode.Close;

        public bool showUiPointer = true;
        public bool showHider = true;
        public ObjectSide bubbleSide = ObjectSide.Center;

        /// <summary>
        /// Defaults to 1.04 on both axes.
        /// </summary>
        public Vector2 standardVectorMultiplier = new Vector2(1.04f,1.04f);
    }

    public class MatchGemsData
    {
        /// <summary>
        /// The list starts empty rather than null, so areas can be added directly.
        /// </summary>
        public System.Collections.Generic.List<RectOfCells> cellAreas = new System.Collections.Generic.List<RectOfCells>();
        public Cell upperLeftSwapCell;
        public Cell lowerRightSwapCell;
        public Cell targetCell;
        public ObjectSide targetSide;
        public ObjectSide bubbleSide;
        public string bubbleText;
        public ObjectOrientation swapOrientation;
        public bool showBubble = true;
        public bool showPointer = true;
        public bool useInputRect = true;
        public bool showHider = true;
    }

    public class RectOfCells
    {
        public Cell upperLeftCell;
        public Cell lowerRightCell;

        /// <summary>
        /// Both corners are stored exactly as passed.
        /// </summary>
        public RectOfCells (Cell upperLeftCell, Cell lowerRightCell)
        {
            this.upperLeftCell = upperLeftCell;
            this.lowerRightCell = lowerRightCell;
        }
    }
