/*
 * Tints a paint-drop brick's top and bottom sprite pairs to match the bricks in its top-left and
 * bottom-right neighbouring cells. Init takes the brick data and the drop's transform, whose first
 * four children are the top pair then the bottom pair. Every Update checks those neighbours,
 * starts a 450-unit fade when either neighbour brick changes, and lerps the matching pair. It
 * never reports complete, so it runs until Clear resets the sprites to white and drops every
 * reference.
 */
using UnityEngine;

public class PaintDropColorAnimation : BaseBrickAnimation
{
    /// <summary>
    /// The fade length is copied into _duration at Init and zeroed by Clear.
    /// </summary>
    private static int DURATION = 450;

    /// <summary>
    /// Each paint color is a pair: color1 tints the first sprite of a pair and color2 the second.
    /// </summary>
    public struct PaintColor
    {
        public Color color1;
        public Color color2;

        public PaintColor(string color1, string color2)
        {
            // The hex strings are parsed as HTML colors including alpha.
            ColorUtility.TryParseHtmlString(color1, out this.color1);
            ColorUtility.TryParseHtmlString(color2, out this.color2);
        }
    }
    
    public class PaintColors
    {
        /// <summary>
        /// Static fields initialize in textual order, so each pair of strings must stay above the
        /// PaintColor built from them, or it would be built before they are set.
        /// </summary>
        private static string WHITE_1 = "#FFFFFF6F";
        private static string WHITE_2 = "#FFFFFF4F";
        public static PaintColor white = new PaintColor(WHITE_1, WHITE_2);
        
        private static string YELLOW_1 = "#FBFF006F";
        private static string YELLOW_2 = "#FF78204F";
        public static PaintColor yellow = new PaintColor(YELLOW_1, YELLOW_2);
        
        private static string RED_1 = "#FFA9A932";
        private static string RED_2 = "#96000096";
        public static PaintColor red = new PaintColor(RED_1, RED_2);
        
        private static string BLUE_1 = "#318EFF32";
        private static string BLUE_2 = "#318EFF64";
        public static PaintColor blue = new PaintColor(BLUE_1, BLUE_2);
        
        private static string ORANGE_1 = "#9E4B0064";
        private static string ORANGE_2 = "#9F3F0064";
        public static PaintColor orange = new PaintColor(ORANGE_1, ORANGE_2);
        
        private static string GREEN_1 = "#AAFF4932";
        private static string GREEN_2 = "#46FF1864";
        public static PaintColor green = new PaintColor(GREEN_1, GREEN_2);
        
        private static string PURPLE_1 = "#EB2DFF96";
        private static string PURPLE_2 = "#EB2BFF82";
        public static PaintColor purple = new PaintColor(PURPLE_1, PURPLE_2);
    }

    public ImpactProcessor processor;
    
    private BrickData _brick;
    
    private SpriteRenderer _topSprite_1;
    private SpriteRenderer _topSprite_2;
    private SpriteRenderer _bottomSprite_1;
    private SpriteRenderer _bottomSprite_2;
    
    private PaintColor _colorTopFrom;
    private PaintColor _colorTopTo;
    private PaintColor _colorBottomFrom;
    private PaintColor _colorBottomTo;
    /// <summary>
    /// _time is this animation's own clock, separate from the base class's time, and fade start
    /// times are measured against it.
    /// </summary>
    private int _time;
    private int _duration;
    private int _topStartTime;
    private int _bottomStartTime;
    private BrickData _topBrick;
    private BrickData _bottomBrick;

    public PaintDropColorAnimation() : base()
    {}
    
    public void Init(BrickData brick, Transform paintdrop)
    {
        _brick = brick;
        
        _topSprite_1 = paintdrop.GetChild(0).GetComponent<SpriteRenderer>();
        _topSprite_2 = paintdrop.GetChild(1).GetComponent<SpriteRenderer>();
        _bottomSprite_1 = paintdrop.GetChild(2).GetComponent<SpriteRenderer>();
        _bottomSprite_2 = paintdrop.GetChild(3).GetComponent<SpriteRenderer>();

        // All four start white, so the first fade begins from white.
        _colorTopFrom = _colorTopTo = _colorBottomFrom = _colorBottomTo = PaintColors.white;
        this._duration = DURATION;
    }

    public void TryGetNewColor()
    {
        // A brick outside a fixed cell has no neighbours to read, so the colours stay as they are.
        if (_brick.FixedCell == null)
        {
            return;
        }

        //top
        tryGetTopColor();
        
        //bottom
        tryGetBottomColor();
    }

    private void tryGetTopColor()
    {
        // A fade starts only when the tracked neighbour changes. If the cell vanishes while a
        // brick was tracked, the pair fades to white. A different brick, or none, in the cell
        // fades the pair to that brick's colour. An unchanged neighbour does nothing.
        if (_brick.FixedCell.topLeftCell == null)
        {
            if (_topBrick == null)
            {
                return;
            }
            else
            {
                _topBrick = null;
            }
        }
        else if (_topBrick != _brick.FixedCell.topLeftCell.fixedBrick)
        {
            _topBrick = _brick.FixedCell.topLeftCell.fixedBrick;
        }
        else
        {
            return;
        }

        _topStartTime = _time;
        // The new fade starts from the previous target, not from the colour currently shown.
        _colorTopFrom = _colorTopTo;
        _colorTopTo = GetBrickColor(_topBrick);
    }

    private void tryGetBottomColor()
    {
        if (_brick.FixedCell.bottomRightCell == null)
        {
            if (_bottomBrick == null)
            {
                return;
            }
            else
            {
                _bottomBrick = null;
            }
        }
        else if (_bottomBrick != _brick.FixedCell.bottomRightCell.fixedBrick)
        {
            _bottomBrick = _brick.FixedCell.bottomRightCell.fixedBrick;
        }
        else
        {
            return;
        }

        _bottomStartTime = _time;
        _colorBottomFrom = _colorBottomTo;
        _colorBottomTo = GetBrickColor(_bottomBrick);
    }

    public override void Update(int timePassed)
    {
        // Neighbours are checked before _time advances, so a new fade's first frame uses ratio
        // timePassed/450; a change at 1000 with a 50 step gives 50/450 ≈ 0.11.
        TryGetNewColor();
        
        base.Update(timePassed);
        this._time += timePassed;

        // The pair is only written while the fade is within its 450 units, and Max(0, …) keeps the
        // ratio from dropping below zero.
        if (_time - _topStartTime <= _duration)
        {
            var timeRatio = Mathf.Max(0, _time - _topStartTime) / (float) _duration;
            // Comparing only color1 skips the writes when start and target are the same paint,
            // such as white to white.
            if (_colorTopFrom.color1 != _colorTopTo.color1)
            {
                _topSprite_1.color = Color.Lerp(_colorTopFrom.color1, _colorTopTo.color1, timeRatio);
                _topSprite_2.color = Color.Lerp(_colorTopFrom.color2, _colorTopTo.color2, timeRatio);
            }
        }
        
        if (_time - _bottomStartTime <= _duration)
        {
            var timeRatio = Mathf.Max(0, _time - _bottomStartTime) / (float) _duration;
            if (_colorBottomFrom.color1 != _colorBottomTo.color1)
            {
                _bottomSprite_1.color = Color.Lerp(_colorBottomFrom.color1, _colorBottomTo.color1, timeRatio);
                _bottomSprite_2.color = Color.Lerp(_colorBottomFrom.color2, _colorBottomTo.color2, timeRatio);
            }
        }
    }

    public override bool IsComplete()
    {
        // Always false, so the animation stays active until Clear is called.
        return false;
    }
    
    public void Clear()
    {
        // The sprites are returned to white before their references are dropped. Update must not
        // run after this, because the brick reference is gone.
        _duration = 0;
        this._time = -1;
        
        _topSprite_1.color = PaintColors.white.color1;
        _topSprite_2.color = PaintColors.white.color2;
        _bottomSprite_1.color = PaintColors.white.color1;
        _bottomSprite_2.color = PaintColors.white.color2;
        
        _topSprite_1 = null;
        _topSprite_2 = null;
        _bottomSprite_1 = null;
        _bottomSprite_2 = null;
        _brick = null;
        _topBrick = null;
        _bottomBrick = null;
    }
    
    private PaintColor GetBrickColor(BrickData brick)
    {
        // A missing brick or colour, or a colour id outside 1 to 6, maps to white.
        if (brick == null || brick.color == null)
        {
            return PaintColors.white;
        }
        
        switch (brick.color.id)
        {
            case 1:
                return PaintColors.yellow;
            case 2:
                return PaintColors.red;
            case 3:
                return PaintColors.blue;
            case 4:
                return PaintColors.orange;
            case 5:
                return PaintColors.green;
            case 6:
                return PaintColors.purple;
        }

        return PaintColors.white;
    }
}
