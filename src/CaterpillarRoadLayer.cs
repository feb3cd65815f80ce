/*
 * Draws the shared decoration for all caterpillar roads on the field: pooled stars on every cell
 * corner and line segments on cell edges. Load gathers the road elements from the field's cells
 * and counts, for each edge, how many road cells it bounds. It then zeroes the edges a road
 * crosses to reach its next cell and spawns lines only where the count stays positive. Road tile
 * views call BlinkStars and OnRoadItemDisappear, and OnCaterpillarWin walks a road from its head
 * to arm each tile's disappearance. Grid indices are the cell row and col minus the field's
 * minimum cell row and col.
 */
using System.Collections.Generic;
using QuickPool;
using UnityEngine;

public class CaterpillarRoadLayer
{
    /// <summary>
    /// After starting a blink, a star ignores further blink requests for this many milliseconds.
    /// </summary>
    private const int STAR_BLICK_ANIM_TIME = 1000;
    
    FieldData _field;
    BaseFieldView _fieldView;

    private Transform _mainTransform;
    /// <summary>
    /// _horLines[i,j] is the top edge of grid cell (i,j), so there are RowCount+1 rows of them;
    /// _verLines[i,j] is the left edge, giving ColCount+1 columns. Stars sit on corners, with one
    /// extra in each direction.
    /// </summary>
    private Line[,] _horLines;
    private Line[,] _verLines;
    private Star[,] _stars;

    public CaterpillarRoadLayer(FieldData field, BaseFieldView fieldView, Transform parent)
    {
        _field = field;
        _fieldView = fieldView;
        _mainTransform = new GameObject("CaterpillarRoadLayer").transform;
        _mainTransform.SetParent(parent, false);
    }

    public void Load()
    {
        var roads = GetAllRoads();
        CreateLines(roads);
        LoadStars();
    }

    void LoadStars()
    {
        // Star (i,j) is the top-left corner of grid cell (i,j); the 0.55 offsets, half the 1.1
        // cell pitch, move it from the cell center to that corner.
        _stars = new Star[_field.RowCount+1, _field.ColCount+1];
        for (int i = 0; i < _field.RowCount+1; i++)
        {
            for (int j = 0; j < _field.ColCount+1; j++)
            {
                var gameObject = PFPoolManager.Instance.Spawn("hamster_star");
                gameObject.transform.parent = _mainTransform;
                gameObject.transform.localPosition = new Vector3((j+_field.MinCellCol)*1.1f - 0.55f, -(i+_field.MinCellRow)*1.1f + 0.55f);
                _stars[i, j] = new Star(gameObject);
            }
        }
    }

    public void BlinkStars(CaterpillarRoadCED road, int callTimeStamp)
    {
        // Blinks the four corners of the road's cell. Neighboring tiles share corners, and each
        // star's own throttle keeps several tiles from restarting the same blink within a second.
        var row = road.GetCell().row - _field.MinCellRow;
        var col = road.GetCell().col - _field.MinCellCol;
        _stars[row, col].TryBlink(callTimeStamp);
        _stars[row, col + 1].TryBlink(callTimeStamp);
        _stars[row + 1, col].TryBlink(callTimeStamp);
        _stars[row + 1, col + 1].TryBlink(callTimeStamp);
    }
    
    void CreateLines(List<CaterpillarRoadCED> roads)
    {
        //Build all lines matrices 
        _horLines = new Line[_field.RowCount + 1, _field.ColCount];
        _verLines = new Line[_field.RowCount, _field.ColCount+1];
        
        for (int i = 0; i < _field.RowCount + 1; i++)
        {
            for (int j = 0; j < _field.ColCount; j++)
            {
                _horLines[i, j] = new Line(i, j, false);
            }
        }
        
        for (int i = 0; i < _field.RowCount; i++)
        {
            for (int j = 0; j < _field.ColCount+1; j++)
            {
                _verLines[i, j] = new Line(i, j, true);
            }
        }
        
        // Order matters. Bounding edges are counted first, and then edges crossed between linked
        // tiles are zeroed, so the shared edge of two linked tiles ends at 0 even though both
        // added to it. Two adjacent tiles that are not linked keep a count of 2 on their shared
        // edge and still get a line.
        AddRoadBoundingLineUsages(roads);
        RemoveRoadPassageLineUsages(roads);

        for (int i = 0; i < _field.RowCount + 1; i++)
        {
            for (int j = 0; j < _field.ColCount; j++)
            {
                _horLines[i, j].TryCreateView(_mainTransform, _field);
            }
        }
        
        for (int i = 0; i < _field.RowCount; i++)
        {
            for (int j = 0; j < _field.ColCount + 1; j++)
            {
                _verLines[i, j].TryCreateView(_mainTransform, _field);
            }
        }
    }

    void AddRoadBoundingLineUsages(List<CaterpillarRoadCED> roads)
    {
        foreach (var road in roads)
        {
            var row = road.GetCell().row - _field.MinCellRow;
            var col = road.GetCell().col - _field.MinCellCol;
            _horLines[row, col].AddUsage();
            _horLines[row + 1, col].AddUsage();
            _verLines[row, col].AddUsage();
            _verLines[row, col+1].AddUsage();
        }
    }

    void RemoveRoadPassageLineUsages(List<CaterpillarRoadCED> roads)
    {
        foreach (var road in roads)
        {
            // The last tile of a road has no exit edge to open.
            if (road.nextRoad == null)
            {
                continue;
            }
            
            var row = road.GetCell().row - _field.MinCellRow;
            var col = road.GetCell().col - _field.MinCellCol;
            var nextRow = road.nextRoad.GetCell().row - _field.MinCellRow;
            var nextCol = road.nextRoad.GetCell().col - _field.MinCellCol;
            
            // Same direction test as the receiver rotation: a larger next col opens the right
            // edge, a smaller next row the top, a smaller next col the left, and anything else the
            // bottom.
            if (nextCol > col)
            {
                _verLines[row, col + 1].ResetUsage();
            }
            else if (nextRow < row)
            {
                _horLines[row, col].ResetUsage();
            }
            else if (nextCol < col)
            {
                _verLines[row, col].ResetUsage();
            }
            else
            {
                _horLines[row + 1, col].ResetUsage();
            }
        }
    }

    private List<CaterpillarRoadCED> GetAllRoads()
    {
        var roads = new List<CaterpillarRoadCED>();
        // One road element per cell is picked up, namely the one GetElementData returns.
        foreach (var cell in _field.cells)
        {
            var roadCED = cell.GetElementData(typeof(CaterpillarRoadCED)) as CaterpillarRoadCED;
            if (roadCED != null)
            {
                roads.Add(roadCED);
            }
        }
        return roads;
    }

    public void Clear()
    {
        // Lines whose count never got above zero have no object, and their Dispose skips
        // despawning; every star was spawned in LoadStars, so each one is despawned.
        for (int i = 0; i < _field.RowCount + 1; i++)
        {
            for (int j = 0; j < _field.ColCount; j++)
            {
                _horLines[i, j].Dispose();
            }
        }

        _horLines = null;

        for (int i = 0; i < _field.RowCount; i++)
        {
            for (int j = 0; j < _field.ColCount + 1; j++)
            {
                _verLines[i, j].Dispose();
            }
        }

        _verLines = null;

        for (int i = 0; i < _field.RowCount + 1; i++)
        {
            for (int j = 0; j < _field.ColCount + 1; j++)
            {
                _stars[i, j].Dispose();
                _stars[i, j] = null;
            }
        }

        _stars = null;
        
    }
    
    public void OnCaterpillarWin(CellData winCell)
    {
        // Starts from the road's head whichever tile the win cell holds, then follows nextRoad to
        // the end, so each tile of that road gets its staggered disappearance.
        var roadCED = FindFirstRoadByCell(winCell);
        while (roadCED != null)
        {
            // The tile's view is found by its data in the owning cell view's dictionary.
            var roadCEV = 
                _fieldView.GetCellView(roadCED.GetCell())
                    .GetElementsViews()[roadCED] as CaterpillarRoadCEV;
            roadCEV.OnCaterpillarWin();
            
            roadCED = roadCED.nextRoad;
        }
    }

    CaterpillarRoadCED FindFirstRoadByCell(CellData sourceCell)
    {
        var roadCED = sourceCell.GetElementData(typeof(CaterpillarRoadCED)) as CaterpillarRoadCED;
        
        while (roadCED.prevRoad != null)
        {
            roadCED = roadCED.prevRoad;
        }

        return roadCED;
    }

    public void OnRoadItemDisappear(CaterpillarRoadCED roadCED)
    {
        // Mirrors the bounding-edge count for one tile, and an edge's line is despawned once its
        // count drops to 0 or below. A passage edge already reset to 0 goes negative and, having
        // no object, stays empty.
        var row = roadCED.GetCell().row - _field.MinCellRow;
        var col = roadCED.GetCell().col - _field.MinCellCol;
 
        _horLines[row, col].RemoveUsage();
        _horLines[row + 1, col].RemoveUsage();
        _verLines[row, col].RemoveUsage();
        _verLines[row, col+1].RemoveUsage();
    }

    private class Star
    {
        private GameObject _gameObject;
        private Animator _animator;
        private int _lastBlinkTimeStamp;

        public Star(GameObject gameObject)
        {
            _gameObject = gameObject;
            _animator = gameObject.GetComponent<Animator>();
        }

        public void TryBlink(int callTimeStamp)
        {
            // With the initial stamp of 0, any call at 1000 ms or earlier does nothing; the first
            // blink needs a time above 1000.
            if (callTimeStamp > _lastBlinkTimeStamp + STAR_BLICK_ANIM_TIME)
            {
                _lastBlinkTimeStamp = callTimeStamp;
                _animator.SetTrigger("blink");
            }
        }
        
        public void Dispose()
        {
            _animator = null;
            _gameObject.Despawn();
            _gameObject = null;
        }
    }

    private class Line
    {
        private int _row;
        private int _col;
        private bool _isVertical;
        private GameObject _gameObject;
        private int _useCount;

        /// <summary>
        /// One cell edge with a use count; a view is spawned for it only if the count is positive
        /// when TryCreateView runs.
        /// </summary>
        public Line(int row, int col, bool isVertical)
        {
            _row = row;
            _col = col;
            _isVertical = isVertical;
        }

        public void TryCreateView(Transform parent, FieldData field)
        {
            if (_useCount <= 0)
            {
                return;
            }
            
            _gameObject = PFPoolManager.Instance.Spawn("hamster_line");
            _gameObject.transform.parent = parent;
            // Vertical lines are the same prefab turned 90 degrees. The shifts move a segment from
            // the cell center to the left edge (vertical) or the top edge (horizontal).
            _gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, _isVertical ? 90 : 0);
            var xShift = _isVertical ? -0.55f : 0;
            var yShift = _isVertical ? 0 : 0.55f;
            _gameObject.transform.localPosition = new Vector3((_col+field.MinCellCol)*1.1f + xShift, -(_row+field.MinCellRow)*1.1f + yShift);
        }

        public void Dispose()
        {
            if (_gameObject != null)
            {
                _gameObject.Despawn();
                _gameObject = null;
            }
        }

        public void AddUsage()
        {
            ++_useCount;
        }

        public void ResetUsage()
        {
            // A passage edge is cleared outright whatever its count, rather than decremented.
            _useCount = 0;
        }

        public void RemoveUsage()
        {
            --_useCount;
            if (_useCount <= 0 && _gameObject != null)
            {
                _gameObject.Despawn();
                _gameObject = null;
            }
        }
    }
}
