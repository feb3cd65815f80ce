/*
 * One leg of a spider, placed on a cell by SpiderCED along with its slot index. It fronts the
 * cell, adds a brick cover, refuses swaps and lets bricks fall in but not out. Any hit other than
 * a wrong swap destroys it and reports to the spider. Feedback calls are forwarded to
 * feedbackListener when one is set.
 */
using System;

public class SpiderLegCED : BaseCellElementData, ICellFallModifier, IFeedbacker
{
    private SpiderCED _spider;
    private int _index;
    public IFeedbacker feedbackListener;
    public bool destroyed = false;

    public SpiderLegCED()
    {

    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        
        _spider = param.parent;
        _index = param.index;
        isFront = true;

        parentCell.hasSpiderLeg = true;
        _parentCell.HasFeedback = true;
        
        _parentCell.AddBrickCover(1);
    }
    
    public override void OnRemovedFromCell()
    {
        // Each flag and the cover set in Init are undone here.
        _parentCell.HasFeedback = false;
        _parentCell.hasSpiderLeg = false;        
        _parentCell.RemoveBrickCover();
    }
    
    #region ICellFallModifier     

    public bool TestIsAllowsBrickFallOut(bool diagonalMode)
    {
        return false;        
    }

    public bool TestIsAllowsBrickFallIn(bool diagonalMode)
    {
        return true;
    }

    #endregion ICellFallModifier
    
    public override bool IsAllowSwap
    {
        get { return false; }
    }

    public int Index
    {
        get { return _index; }
    }

    public override bool TakeHit(int hitType, ColorLibItem hitColor)
    {
        if (hitType == SwapType.SwapWrong)
        {
            return false;
        }
        
        if (listener != null)
        {
            listener.OnDestroyed();
        }

        // The spider hears first, so when this is the last leg the spider dies before this leg
        // leaves its cell.
        _spider.OnLegDestroyed(this);
        _parentCell.RemoveElement(this);
        // Set last; SpiderCED.SaveToObject reads it to record the leg as dead.
        destroyed = true;

        return true;
    }


    #region IFeedbackListener

    public void FeedbackOn()
    {
        if (feedbackListener != null)
        {
            feedbackListener.FeedbackOn();
        }
    }

    public void FeedbackOff()
    {
        if (feedbackListener != null)
        {
            feedbackListener.FeedbackOff();
        }
    }

    public void FeedbackImpulse()
    {
        if (feedbackListener != null)
        {
            feedbackListener.FeedbackImpulse();
        }
    }

    #endregion IFeedbackListener
}
