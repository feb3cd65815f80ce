/*
 * Shows a generator animation from resources, parented to the cell's front layer and then handed
 * to the field's boss layer. If the cell holds a locust receiver, no object is created. Clear
 * unparents and destroys the object when there is one.
 */
using UnityEngine;

public class GeneratorCEV : BaseCellElementView
{
    private GameObject _anim;

    public GeneratorCEV()
    {
    }

    public override void Load(CellView cellView, BaseCellElementData element)
    {
        base.Load(cellView, element);

        if (
            (cellView != null &&
             cellView.data != null && 
             cellView.data.hasLocustReceiver) 
        )
        {
            return;
        }

        var prefab = Resources.Load<GameObject>("generator");
        _anim = Object.Instantiate(prefab);
        _anim.transform.parent = _view.frontLayer;
        _view.fieldView.AddFromCellToBossLayer(_anim);
    }

    public override void Clear()
    {
        if (_anim != null)
        {
            _anim.transform.parent = null;
            Object.Destroy(_anim);
        }

        base.Clear();
    }
}
