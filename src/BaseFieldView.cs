/*
 * Presents a FieldData as a scene. Init creates the cell views, brick highlighter, animation
 * updater and caterpillar road layer. Load then loads the cells, spawns a pooled brick view for
 * each brick, registers itself as the field's listener, and scales and centres the camera. After
 * that, the field drives it through listener callbacks, and Tick advances the timeline, the
 * animations and every cell view. Init must come before Load, which uses what Init creates. Clear
 * undoes Load by completing pending animations, detaching the listener and despawning all brick
 * views.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using QuickPool;

public class BaseFieldView : MonoBehaviour, IFieldDataListener
{
    private const float REFERENCE_ASPECT_RATIO = 1.6f;

	private const float FIELD_CELL_COUNT = 10;
	public const float CELL_SIZE = 1.1f;
    public const float CELL_HALF_SIZE = 0.55f;
    public const float IMPACT_SCALE = 0.1f;
    public const float FIELD_SCALE_DEFAULT = 1.0f;

    /// <summary>
    /// Static so other code can read the current scale; UpdateScale sets it each time Load centres
    /// the field.
    /// </summary>
    public static float fieldScale;
    
    /// <summary>
    /// Set in UpdateScale as (1 - (1 - s)) / 1, which works out to fieldScale itself up to float
    /// rounding.
    /// </summary>
    public static float FieldScaleMultipiller { get; protected set; }

	protected FieldData _field;
	protected FieldBGView _fieldBGView;
	protected int _matchCount;

	/// <summary>
	/// Lookup from brick to view: OnFieldBrickAdded adds entries and OnFieldBrickRemoved removes
	/// them, while _brickViewList keeps the views until RemoveBrickView or Clear despawns them.
	/// </summary>
	protected Dictionary<BrickData, BrickView> _brickViewsByBrick = new Dictionary<BrickData, BrickView>();
	protected LinkedList<BrickView> _brickViewList;
    protected List<CellView> _cellList = new List<CellView>();

	protected Dictionary<CellData, CellView> _cellViewsByCell = new Dictionary<CellData, CellView>();

    protected float middleX;
    protected float middleY;
    public AnimUpdater animUpdater;

	[SerializeField] protected Transform _brickLayer;
	[SerializeField] protected Transform _backCellLayer;
	[SerializeField] protected Transform _frontCellLayer;
	[SerializeField] protected Transform _bossLayer;
	[SerializeField] protected Transform _shellLayer;
	[SerializeField] protected Transform _brickHighlighterLayer;
	[SerializeField] protected Transform _powerAreaLayer;

	[SerializeField] public Transform trashView;
	[SerializeField] public Transform animationLayer;

	[SerializeField] public Camera camera;
	[NonSerialized] public Transform highlighter;
	public BrickHighlighter brickHighlighter;
	protected PowerAreaAnimation _powerAreaAnim;

	public CaterpillarRoadLayer caterpillarRoadLayer;

	public TimeLineManager timeLineManager = new TimeLineManager();

    internal float MiddleX
    {
        get { return middleX; }
    }

    internal float MiddleY
    {
        get { return middleY; }
    }

    private void Awake()
	{ 
        PFPoolManager.Instance.Load();
	}

	public void Init(FieldData field)
	{
		_field = field;
		_brickViewList = new LinkedList<BrickView>();
		_fieldBGView = FindObjectOfType<FieldBGView>();
		_fieldBGView.Init(_field);
		brickHighlighter = new BrickHighlighter(_brickHighlighterLayer);

		animUpdater = new AnimUpdater();

		CreateCellViews();
		caterpillarRoadLayer = new CaterpillarRoadLayer(_field, this, _shellLayer);
	}

	public virtual void Load()
	{
		_fieldBGView.Load();
		LoadCells();
		caterpillarRoadLayer.Load();
        CreateBrickViews();
		_field.listener = this;
		RearrangeToCenter();


        // World-space centre of the occupied cell range, using the far edge of the last cell: with
        // MinCellCol 0 and MaxCellCol 8 it is (0 + 9 * 1.1) * 0.5 = 4.95.
        middleX = (_field.MinCellCol* CELL_SIZE  + (_field.MaxCellCol + 1) * CELL_SIZE) * 0.5f;
        middleY = (_field.MinCellRow * CELL_SIZE + (_field.MaxCellRow + 1) * CELL_SIZE) * 0.5f;
	}

	private void LoadCells()
	{
		foreach (var item in _cellViewsByCell)
		{
			item.Value.Load();
		}
    }

    private void CreateBrickViews()
	{
		// Reads the next node before handling the current one, so the walk does not depend on the
		// current node staying linked.
		var next = _field.brickList.First;
		while (next != null)
		{
			var afterNext = next.Next;
			OnFieldBrickAdded(next.Value);
			next = afterNext;
		}
	}

	private void CreateCellViews()
	{
		foreach (var cell in _field.cells)
		{
			var cellView = new CellView(cell, this);

            cellView.backLayer.parent = _backCellLayer;
            cellView.frontLayer.parent = _frontCellLayer;

            // Cells sit 1.1 units apart; col 3, row 2 goes to (3.3, 2.2).
            cellView.SetPos(CELL_SIZE * cell.col, CELL_SIZE * cell.row);

			_cellViewsByCell[cell] = cellView;
			_cellList.Add(cellView);
		}
	}

	private void RearrangeToCenter()
	{
        UpdateScale();

		camera.transform.localPosition = GetCameraPosition();
    }

    private Vector3 GetCameraPosition()
    {
    	LevelUtility levelUtility = new LevelUtility();

    	// Counts are inclusive: columns 2 to 7 give 6, so the middle column is 2 + 6 / 2 = 5.
    	int fieldCellCountCol = (_field.MaxCellCol - _field.MinCellCol) + 1;
    	int fieldCellCountRow = (_field.MaxCellRow - _field.MinCellRow) + 1;

    	float middleRow = _field.MinCellRow + (fieldCellCountRow / 2f);
    	float middleCol = _field.MinCellCol + (fieldCellCountCol / 2f);

    	Vector3 position = levelUtility.CalculateCellWorldPosition(middleRow, middleCol);

    	float x = position.x;
    	float y = position.y;

    	// Shifts the centre 1.05 to the left and half a cell up, and pulls the camera back to z =
    	// -100.
    	return new Vector3(x - 1.05f, y + CELL_HALF_SIZE, -100);
    }

    private void UpdateScale()
	{
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        
        // Screens at least 1.6:1 wide keep full scale, and narrower ones scale linearly. A 9:16
        // portrait screen (0.5625) gives 0.67 * (0.5625 - 0.1) ≈ 0.31, and at exactly 1.6 the
        // formula would give about 1.005, so the two branches nearly meet.
        if (aspectRatio >= REFERENCE_ASPECT_RATIO)
            fieldScale = FIELD_SCALE_DEFAULT;
        else
            fieldScale = 0.67f * (aspectRatio - IMPACT_SCALE);

        FieldScaleMultipiller = ((1f - (1f - fieldScale)) / FIELD_SCALE_DEFAULT);
        transform.localScale = new Vector3(fieldScale, fieldScale, fieldScale);
    }

	public void Tick(int timePassed)
	{
        // Timeline, then animations, then each cell view, all with the same elapsed time.
        timeLineManager.Update(timePassed);
        animUpdater.Update(timePassed);

		foreach(var cellView in _cellList)
        {
			cellView.Tick(timePassed);
        }
	}

	public void OnFieldBrickAdded(BrickData brick)
	{
        // Views come from the pool under "brick_view" and are parented and listed before Load
        // binds them to the brick.
        var view = PFPoolManager.Instance.Spawn<BrickView>("brick_view");
		AddBrickView(view);
		view.Load(brick, this);
		_brickViewsByBrick[brick] = view;
	}

	private void AddBrickView(BrickView brickView)
	{
		brickView.transform.parent = _brickLayer;
		_brickViewList.AddLast(brickView);
	}

	public void OnFieldBrickRemoved(BrickData brick)
	{
		// Only drops the lookup entry; the view is not despawned here, since RemoveBrickView or
		// Clear does that.
		_brickViewsByBrick.Remove(brick);
	}

	public event Action<BrickData> BrickBlowEvent;
    
	public void OnBrickBlow(BrickData brick)
	{
        // Garbage and antiline bricks get a strength ratio of 12 and others 1.5; the impact is
        // skipped when the brick has no fixed cell.
        var isGarbage = brick.State is GarbageBrickState || brick.State is AntilineBrickState;
        
        var strengthRatio = isGarbage ? 12 : 1.5f;

        if (brick.FixedCell != null)
        {
            ImpactFrom(brick.FixedCell, strengthRatio);
        }

        if (BrickBlowEvent != null)
        {
            BrickBlowEvent(brick);
        }
	}

	public void OnMatchBlow(BaseMatchData matchData)
	{
		// j is the constant 0, so each ImpactFrom call below receives a strength ratio of 0 * 1.5
		// = 0.
		const int j = 0;
        
        const float strengthRatio = 1.5f;
        const float power = 2;

        for (var i = 0; i < matchData.cells.Count; i++)
		{
            ImpactFrom(matchData.cells[i], j * strengthRatio, power);
		}

		// Counts match blows until OnStable or OnTempStable resets it to zero.
		_matchCount++;
	}

	public void ImpactFrom(CellData cell, float strengthRatio, float power = 2)
	{
	}

	public void OnTimeBombBoom(BrickData brick)
	{
    }

	public void OnStable()
	{
        _matchCount = 0;
	}

    public void OnTempStable()
    {
        _matchCount = 0;
    }

    public void OnSwap()
	{

	}

	public void OnFeedBelka(CellData fromCell, CellData middleBody, float conditionTime)
	{
	}

	public void AddFromCellToBossLayer(GameObject target)
	{
		// Reparents to the boss layer and copies the former parent's local position onto the
		// object, so it takes the spot of the cell it was under.
		var pos = target.transform.parent;
		target.transform.SetParent(_bossLayer);
		target.transform.localPosition = pos.localPosition;
	}

    public void AddFromCellToShellLayer(GameObject target)
    {
        var pos = target.transform.parent;
        target.transform.SetParent(_shellLayer);
        target.transform.localPosition = pos.localPosition;
    }

    public void RemoveBrickView(BrickView brickView)
	{
		// Releases the state's own objects first, then unlists, clears and pools the view; the
		// lookup entry is left to OnFieldBrickRemoved.
		brickView.DespawnStateObject();
		_brickViewList.Remove(brickView);
        brickView.Clear();
        brickView.gameObject.Despawn();
	}

	public BrickView GetBrickView(BrickData brick)
	{
		// The Dictionary indexer throws KeyNotFoundException for a brick with no entry, such as
		// one already passed to OnFieldBrickRemoved.
		return _brickViewsByBrick[brick];
	}

	public CellView GetCellView(CellData cell)
	{
		return _cellViewsByCell[cell];
	}

	public void Clear()
	{
		// Repeats ForceComplete until IsEmpty reports nothing left, so the updater is empty before
		// the rest is torn down.
		while (!animUpdater.IsEmpty)
		{
			animUpdater.ForceComplete();
		}

		timeLineManager.Clear();

		_fieldBGView.Clear();
		_field.listener = null;

		foreach (var cell in _cellViewsByCell)
			cell.Value.Clear();

		caterpillarRoadLayer.Clear();

        // Reads the next node before each view is despawned and cleared; the list is emptied only
        // after the loop.
        var node = _brickViewList.First;
        while (node != null)
        {
            var next = node.Next;
            var item = node.Value;
			item.DespawnStateObject();
            item.gameObject.Despawn();
			item.Clear();

            node = next;
        }
        
		_brickViewList.Clear();
		_brickViewsByBrick.Clear();
        _powerAreaAnim = null;
	}
}
