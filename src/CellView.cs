/*
 * Holds the views for one cell's elements and keeps them in step with the cell's data. Load
 * registers as the data's listener and creates a view for each element through the factory. After
 * that, the data reports additions, removals and element moves between cells. Each of these
 * updates both the list used for ticking and clearing and the dictionary keyed by element data.
 * Front and back transforms carry the cell's position for element views to parent to.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public sealed class CellView : ICellDataListener
{
    public FieldView fieldView;
    public CellData data;

    public Transform frontLayer;
    public Transform backLayer;

    private List<ICellElementView> _elementViews;
    private Dictionary<BaseCellElementData, ICellElementView> _elementViewsByData;

    public CellView(CellData cell, BaseFieldView fieldView)
    {
        data = cell;
        // Cast with as, so a field view of any other BaseFieldView type leaves this null.
        this.fieldView = fieldView as FieldView;

        frontLayer = new GameObject().transform;
        frontLayer.name = "[" + data.row + "," + data.col + "] front layer";

        backLayer = new GameObject().transform;
        backLayer.name = "[" + data.row + "," + data.col + "] back layer";

        _elementViews = new List<ICellElementView>();
        _elementViewsByData = new Dictionary<BaseCellElementData, ICellElementView>();
    }

    public void Load()
    {
        data.listener = this;

        LoadElements();
    }

    public ICellElementView GetElementView(int row, int col, Type type)
    {
        if (_elementViewsByData == null)
        {
            return null;
        }

        // Linear search over a copy of the keys, matching coordinates and exact runtime type, so a
        // subclass of the requested type does not match.
        var data = _elementViewsByData.Keys.ToList().Find(o => o.GetRow() == row && o.GetCol() == col && o.GetType() == type);

        if (data == null)
        {
            return null;
        }

        return _elementViewsByData[data];
    }

    public Dictionary<BaseCellElementData, ICellElementView> GetElementsViews()
    {
        return _elementViewsByData;
    }

    private void LoadElements()
    {
        for (var i = data.elements.Count - 1; i >= 0; i--)
        {
            var element = data.elements[i];
            var elementView = CellElementViewFactory.Create(element);
            if (elementView != null)
            {
                _elementViews.Add(elementView);
                // Registered before Load, so the view can already be found by its data while it
                // loads.
                _elementViewsByData[element] = elementView;
                elementView.Load(this, element);
            }
        }
    }

    public void SetPos(float x, float y)
    {
        // y is negated so that larger row positions go down the screen.
        frontLayer.localPosition = new Vector3(x, -y);
        backLayer.localPosition = new Vector3(x, -y);
    }

    /// <summary>
    /// Unlike OnCellElementRemoved, this only unlinks and does not call the view's Clear.
    /// </summary>
    public void UnlinkCellElementView(ICellElementView elementView, BaseCellElementData element)
    {
        _elementViewsByData.Remove(element);
        _elementViews.Remove(elementView);
    }

    #region ICellDataListener implementation

    public void OnCellStateChange(bool primary)
    {
    }

    public ICellElementView TransferCellElementOut(BaseCellElementData element)
    {
        ICellElementView view;
        // Hands the view over without clearing it, so TransferCellElementIn on the target cell can
        // adopt it with its objects intact; returns null if this cell has no view for the element.
        _elementViewsByData.TryGetValue(element, out view);

        if (view == null)
        {
            return null;
        }

        _elementViewsByData.Remove(element);
        _elementViews.Remove(view);

        return view;
    }

    public void TransferCellElementIn(BaseCellElementData element, ICellElementView elementView)
    {
        if (elementView != null)
        {
            // Re-adding the same pair does nothing; a different view already registered for the
            // element is unlinked and cleared before the new one replaces it.
            var isAlreadyAdded = _elementViewsByData.ContainsKey(element) && _elementViewsByData[element] == elementView;

            if (!isAlreadyAdded)
            {
                if (_elementViewsByData.ContainsKey(element))
                {
                    _elementViews.Remove(_elementViewsByData[element]);
                    _elementViewsByData[element].Clear();
                }

                _elementViews.Add(elementView);
                _elementViewsByData[element] = elementView;
                
                // Lets the moved view react to its new cell; the base implementation does nothing.
                elementView.OnChangeParentCell(this);
            }
        }
    }

    public void OnCellElementRemoved(BaseCellElementData element)
    {
        if (element == null)
        {
            return;
        }

        // Elements without a view, such as types the factory does not map, are ignored.
        if (!_elementViewsByData.ContainsKey(element))
        {
            return;
        }

        var view = _elementViewsByData[element];

        _elementViewsByData.Remove(element);
        _elementViews.Remove(view);

        // The view is unlinked first and then cleared, which releases its objects and its listener
        // link on the data.
        view.Clear();
    }

    public void OnCellElementAdded(BaseCellElementData element)
    {
        // Repeated notifications for an element that already has a view are ignored.
        if (_elementViewsByData.ContainsKey(element))
        {
            return;
        }

        var elementView = CellElementViewFactory.Create(element);
        if (elementView != null)
        {
            _elementViews.Add(elementView);
            _elementViewsByData[element] = elementView;
            elementView.Load(this, element);
        }
    }

    #endregion

    public void Clear()
    {
        foreach (var elementView in _elementViews)
        {
            elementView.Clear();
        }

        _elementViews.Clear();
        _elementViewsByData.Clear();

        data.listener = null;
    }

    public void Tick(int timePassed)
    {
        // Forwards the same elapsed time to every element view, in list order.
        foreach (var elementView in _elementViews)
        {
            elementView.Tick(timePassed);
        }
    }
}
