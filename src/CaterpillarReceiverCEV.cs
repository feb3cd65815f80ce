/*
 * Places a pooled finish marker on the caterpillar receiver cell and turns it to face the road
 * that leads into it. Load spawns the object into the front layer, hands it to the field's shell
 * layer and sets its rotation. Clear returns it to the pool before the base clears the data link.
 */
using QuickPool;
using UnityEngine;

public class CaterpillarReceiverCEV : BaseCellElementView
{
    private GameObject _gameObject;

    public CaterpillarReceiverCEV()
    {
    }

    public override void Load(CellView cellView, BaseCellElementData element)
    {
        base.Load(cellView, element);
        
        _gameObject = PFPoolManager.Instance.Spawn("hamster_finish");
        _gameObject.transform.parent = _view.frontLayer;
        _view.fieldView.AddFromCellToShellLayer(_gameObject);
        InitRotation();
    }

    void InitRotation()
    {
        var caterpillarRoadCED = _view.data.GetElementData(typeof(CaterpillarRoadCED)) as CaterpillarRoadCED;
        var row = caterpillarRoadCED.GetCell().row;
        var col = caterpillarRoadCED.GetCell().col;
        var prevRow = caterpillarRoadCED.prevRoad.GetCell().row;
        var prevCol = caterpillarRoadCED.prevRoad.GetCell().col;

        float rotate;
        // Rotation follows the step from the previous road cell to this one. Prev at col 2 and
        // this cell at col 3 gives 0 degrees; a smaller row gives 90, a smaller col gives 180, and
        // anything else (a larger row) gives 270.
        if (col > prevCol)
        {
            rotate = 0;
        }
        else if (row < prevRow)
        {
            rotate = 90;
        }
        else if (col < prevCol)
        {
            rotate = 180;
        }
        else
        {
            rotate = 270;
        }
        
        _gameObject.transform.localRotation = Quaternion.Euler(0,0,rotate);
    }

    public override void Clear()
    {
        _gameObject.Despawn();
        _gameObject = null;
        base.Clear();
    }
}
