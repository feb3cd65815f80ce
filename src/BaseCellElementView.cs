/*
 * Base view for one cell element's data. Load stores the owning cell view and the data, registers
 * this view as the data's listener, and picks the cell's front or back layer from the data's
 * isFront flag. Subclasses override the empty hooks and call base.Load and base.Clear.
 */
using UnityEngine;

public class BaseCellElementView : ICellElementView
{
    protected CellView _view;
    protected BaseCellElementData _element;
    protected Transform _properLayer;
    protected GameObject _baseAnim;

    public BaseCellElementView()
    {
    }

    public virtual void Load(CellView cellView, BaseCellElementData element)
    {
        _view = cellView;
        _element = element;
        _element.listener = this;

        _properLayer = _element.isFront ? _view.frontLayer : _view.backLayer;
    }

    public Transform GetBaseAnim()
    {
        return _baseAnim != null ? _baseAnim.transform : null;
    }

    #region ICellElementView implementation

    public virtual void OnDestroyed()
    {
    }

    public virtual void OnElementSpecificDataChanged()
    {
    }

    /// <summary>
    /// Clear drops the listener link so the data stops calling back into a discarded view; the null
    /// check lets Clear run before Load, or twice, without touching a missing element.
    /// </summary>
    public virtual void Clear()
    {
        _view = null;

        if (_element != null)
            _element.listener = null;

        _element = null;
    }

    public virtual bool IsStatic
    {
        get { return false; }
    }

    public virtual void OnChangeParentCell(CellView newCell)
    {
    }

    public BaseCellElementData Element
    {
        get { return _element; }
    }

    public virtual void OnUpdate()
    {
    }

    #endregion

    #region IScheduledUpdatable implementation

    public virtual void Tick(int timePassed)
    {
    }

    #endregion
}
