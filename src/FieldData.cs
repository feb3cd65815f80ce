/*
 * Holds the 8-row by 12-column match board and runs it. Init builds the cells and their neighbour
 * links, then creates each manager with a reference back to this object. Load reads the level map
 * in a fixed order: cells, portals, cell elements, bricks, a random fill and then brick elements.
 * It rearranges the random fill until the board has no ready match and at least one move. Update
 * runs once per tick and advances the first unsettled stage group: falls and swaps, then portals,
 * then matches, then effects and actors. The blow and remove methods share a teardown that frees
 * the cell, notifies managers and brickList, and can hand the cell to a waiting caterpillar.
 */
using System;
using System.Collections.Generic;
using PFExtensions;
using Debug = UnityEngine.Debug;
using Mathf = UnityEngine.Mathf;

public sealed class FieldData
{
	/// <summary>
	/// Upper bound on passes of the rearrange loop in FillEmptyCells. When it is reached the loop
	/// stops and a message is logged, even if a match or a board without moves remains.
	/// </summary>
	public const int MAX_REARRANGE_COUNT = 1000;
	/// <summary>
	/// Consecutive no-move shuffles tolerated before FillEmptyCells recolors every colorable brick.
	/// The counter must exceed this value, so with 30 the recolor happens just before the 32nd
	/// shuffle; finding a match resets the count.
	/// </summary>
	public const int MAX_SHUFFLES_WITHOUT_RECOLORS = 30;
	public delegate void BlowBrickDelegate (BrickData brick);

	/// <summary>
	/// Invoked by BailerBlowBrick and SimpleBlowBrick after scoring and counting, while the brick
	/// is still fixed to its cell. SimpleRemoveBrick and SimpleClearBrick do not invoke it.
	/// </summary>
	public BlowBrickDelegate onBlowBrick = null;

	public LevelData level;
	/// <summary>
	/// The three arrays share the same CellData objects: cells is row-major, cellRows is indexed
	/// [row][col] and cellCols is indexed [col][row].
	/// </summary>
	public CellData[] cells;
	public CellData[][] cellRows;
	public CellData[][] cellCols;
	/// <summary>
	/// Every brick placed through SpawnBrick or ReplaceBrick is appended here, and RemoveBrick
	/// takes it out; SaveToObject walks this list.
	/// </summary>
	public LinkedList<BrickData> brickList;
	public IFieldDataListener listener;
	public bool disableHints = false;

	public FallManager fallManager;
	public SwapManager swapManager;
	public MatchManager matchManager;
	public GenerationManager generationManager;
	public EffectsManager effectsManager;
	public ActorManager actorManager;
	/// <summary>
	/// A second ActorManager instance. Update runs it ahead of actorManager, and it runs whether or
	/// not the user made a swap.
	/// </summary>
	public ActorManager delayedEffectManager;
	public ComboManager comboManager;
	public FogManager fogManager;
	public LocustManager locustManager;
	public FlyManager flyManager;
	public StarManager starManager;
	public CatManager catManager;
	public WhaleManager whaleManager;
	public RuneBrickGenerator runeManager;
	public FishBrickGenerator fishManager;
	public BailerBrickGenerator bailerManager;
	public TimerBombBrickGenerator timerBombManager;
	public AdditionalTimeGenerator additionalTimeManager;
	public BelkaCED belkaManager;

	/// <summary>
	/// Bounding box of enabled cells, set by LoadCells. The mins start at the largest index and the
	/// maxes at zero, so CalculateLimits can only narrow them toward real cells.
	/// </summary>
	private int _minCellCol = 11;
	private int _minCellRow = 7;
	private int _maxCellCol = 0;
	private int _maxCellRow = 0;
	private int _colCount;
	private int _rowCount;
	private List<CellData> _caterpillars;
	private bool _hasLocust;
	/// <summary>
	/// Set by CheckForUnavoidableMatches; while true, FillEmptyCells skips its rearrange loop
	/// entirely.
	/// </summary>
	private bool _hasUnavoidableMatches;
	/// <summary>
	/// Set when closing portals started a fall; Update reopens the portals once falls and swaps
	/// settle.
	/// </summary>
	private bool _needOpenPortalsAfterFall;
	/// <summary>
	/// Stops Update from closing portals in the tick right after it reopened them. It returns to
	/// true when no user swap is pending, when matches run or when the board settles.
	/// </summary>
	private bool _canClosePortals = true;

	/// <summary>
	/// Must run before Load. The cells and their links exist before any manager's Init runs, so
	/// managers can reach the grid through this object.
	/// </summary>
	public void Init (LevelData levelData)
	{
		level = levelData;

		brickList = new LinkedList<BrickData> ();

		CreateCells ();
		InitCellsLinks ();

		fallManager = new FallManager ();
		fallManager.Init (this);
		swapManager = new SwapManager ();
		swapManager.Init (this);
		matchManager = new MatchManager ();
		matchManager.Init (this);
		runeManager = new RuneBrickGenerator ();
		runeManager.Init (this);
		fishManager = new FishBrickGenerator ();
		fishManager.Init (this);
		bailerManager = new BailerBrickGenerator ();
		bailerManager.Init (this);
		timerBombManager = new TimerBombBrickGenerator ();
		timerBombManager.Init (this);
		additionalTimeManager = new AdditionalTimeGenerator ();
		additionalTimeManager.Init (this);

		generationManager = new GenerationManager ();
		generationManager.Init (this);
		effectsManager = new EffectsManager ();
		effectsManager.Init (this);
		actorManager = new ActorManager ();
		actorManager.Init (this);
		delayedEffectManager = new ActorManager ();
		delayedEffectManager.Init (this);
		comboManager = new ComboManager ();
		comboManager.Init (this);
		fogManager = new FogManager ();
		fogManager.Init (this);
		locustManager = new LocustManager ();
		locustManager.Init (this);
		flyManager = new FlyManager ();
		flyManager.Init (this);
		starManager = new StarManager ();
		starManager.Init (this);
		catManager = new CatManager ();
		catManager.Init (this);
		whaleManager = new WhaleManager ();
		whaleManager.Init (this);

		_minCellCol = 11;
		_minCellRow = 7;
		_maxCellCol = 0;
		_maxCellRow = 0;
	}

	/// <summary>
	/// Builds 96 cells in row-major order, so cells[row * 12 + col] is the cell at (row, col); for
	/// example row 2, column 5 is index 29. Column arrays are allocated while row 0 is filled and
	/// completed by the later rows, so row 0 must come first.
	/// </summary>
	private void CreateCells ()
	{
		cells = new CellData[96];
		cellRows = new CellData[8][];
		cellCols = new CellData[12][];
		int index = 0;
		for (int row = 0; row < 8; row++) {
			CellData[] cellRow = new CellData[12];
			cellRows [row] = cellRow;
			for (int col = 0; col < 12; col++) {
				CellData cell = new CellData (this, row, col);
				cellRow [col] = cell;
				cells [index] = cell;
				if (row == 0) {
					CellData[] cellCol = new CellData[8];
					cellCols [col] = cellCol;
					cellCol [row] = cell;
				} else {
					CellData[] cellCol = cellCols [col];
					cellCol [row] = cell;
				}
				index++;
			}
		}
	}

	/// <summary>
	/// Walks rows top to bottom with a window of the row above, the current row and the row below,
	/// wiring the eight neighbour references. Edge cells keep null on their open sides: column 0
	/// gets no left links, column 11 no right links, row 0 no top links and row 7 no bottom links,
	/// because nextLine is null when r is 7.
	/// </summary>
	private void InitCellsLinks ()
	{
		CellData[] lineAbove = null;
		CellData[] currentLine = cellRows [0];
		for (int r = 0; r < 8; r++) {
			CellData[] nextLine = r < 7 ? cellRows [r + 1] : null;
			for (int c = 0; c < 12; c++) {
				CellData cell = currentLine [c];
				if (c > 0) {
					cell.leftCell = currentLine [c - 1];
					cell.topLeftCell = lineAbove != null ? lineAbove [c - 1] : null;
					cell.bottomLeftCell = nextLine != null ? nextLine [c - 1] : null;
				}
				if (c < 11) {
					cell.rightCell = currentLine [c + 1];
					cell.topRightCell = lineAbove != null ? lineAbove [c + 1] : null;
					cell.bottomRightCell = nextLine != null ? nextLine [c + 1] : null;
				}
				if (lineAbove != null) {
					cell.topCell = lineAbove [c];
				}
				if (nextLine != null) {
					cell.bottomCell = nextLine [c];
				}
			}
			// Shifts the window down one row; on the last pass currentLine becomes null, but the
			// loop ends before reading it.
			lineAbove = currentLine;
			currentLine = nextLine;
		}
	}

	/// <summary>
	/// Order matters here. Trash must exist before bricks and elements are routed into it.
	/// Unavoidable matches are checked on the designed bricks only, before the random fill adds
	/// more. Brick elements attach after the fill, so cells filled at random can carry them too.
	/// With no map only the random fill runs, and the limit fields keep the values set in Init.
	/// </summary>
	public void Load ()
	{
		fogManager.Load ();
		locustManager.Load ();
		flyManager.Load ();
		starManager.Load ();
		runeManager.Load ();
		fishManager.Load ();
		bailerManager.Load ();
		timerBombManager.Load ();
		if (!level.LibItem.MapIsNull ()) {
			LoadCells ();
			LoadPortals ();
			LoadCellElements ();
			LoadBricks ();
			CheckForUnavoidableMatches ();
		}
		FillEmptyCells ();
		if (!level.LibItem.MapIsNull ()) {
			LoadBrickElements ();
		}
		PlaceAdditionalElements ();
		fallManager.Load ();
		generationManager.Load ();
		fogManager.RegisterFogExistence ();
	}

	/// <summary>
	/// Enables every cell, then disables each cell listed in map.cell, so that list names holes
	/// rather than playable cells. With no list, the whole 12 by 8 board is used and the limits are
	/// set directly.
	/// </summary>
	private void LoadCells ()
	{
		int length = cells.Length;
		for (int i = 0; i < length; i++) {
			cells [i].isEnabled = true;
		}
		if (level.LibItem.map.cell == null) {
			_maxCellRow = 7;
			_maxCellCol = 11;
			_minCellRow = 0;
			_minCellCol = 0;
			_colCount = 12;
			_rowCount = 8;
			return;
		}
		Map.Cell[] mapCells = level.LibItem.map.cell;
		length = mapCells.Length;
		for (int i = 0; i < length; i++) {
			Map.Cell mapCell = mapCells [i];
			// Map x is the column and y the row, matching GetCell(row, col); coordinates must lie
			// inside the board.
			GetCell (mapCell.y, mapCell.x).isEnabled = false;
		}
		CalculateLimits ();
	}

	/// <summary>
	/// Forms the bounding box of enabled cells from the starting values. For example, enabled cells
	/// only in columns 2 to 9 and rows 1 to 6 give ColCount 8 and RowCount 6.
	/// </summary>
	private void CalculateLimits ()
	{
		foreach (CellData cell in cells) {
			if (cell.isEnabled) {
				_maxCellRow = Mathf.Max (cell.row, _maxCellRow);
				_maxCellCol = Mathf.Max (cell.col, _maxCellCol);
				_minCellRow = Mathf.Min (cell.row, _minCellRow);
				_minCellCol = Mathf.Min (cell.col, _minCellCol);
			}
		}
		_colCount = _maxCellCol - _minCellCol + 1;
		_rowCount = _maxCellRow - _minCellRow + 1;
	}

	/// <summary>
	/// Pairs entry and exit portals of two kinds by portalID and registers each pair with the fall
	/// manager. It throws when the entry and exit counts differ for either kind, when two entries
	/// share a portalID, or when an entry has no exit with its ID. For example, entries 1 and 2
	/// with exits 1 and 3 pass the count check but fail on entry 2.
	/// </summary>
	private void LoadPortals ()
	{
		if (level.LibItem.map.element == null) {
			return;
		}
		Map.Element[] elements = level.LibItem.map.element;
		// Local helper that returns, in map order, every element whose id equals targetId.
		Func<Map.Element[], int, Map.Element[]> getSpecified = delegate(Map.Element[] arr, int targetId) {
			List<Map.Element> result = new List<Map.Element> ();
			for (int i = 0; i < arr.Length; i++) {
				if (arr [i].value.id == targetId) {
					result.Add (arr [i]);
				}
			}
			return result.ToArray ();
		};

		Map.Element[] portalInRight = getSpecified (elements, CellElementLibrary.ID_PORTAL_IN);
		Map.Element[] portalOutLeft = getSpecified (elements, CellElementLibrary.ID_PORTAL_OUT);

		Map.Element[] portalInDown= getSpecified (elements, CellElementLibrary.ID_COLOR_PORTAL_IN);
		Map.Element[] portalOutUp = getSpecified (elements, CellElementLibrary.ID_COLOR_PORTAL_OUT);

		if (portalInRight.Length != portalOutLeft.Length || portalInDown.Length != portalOutUp.Length) {
			throw new System.Exception ("Portals on this level are not connected.");
		}

		Action<Map.Element[], Map.Element[]> connectSquarePortals = delegate(Map.Element[] ins, Map.Element[] outs) {
			List<int> uniqueIDs = new List<int> ();
			for (int i = 0; i < ins.Length; i++) {
				if (uniqueIDs.IndexOf (ins [i].value.portalID) != -1) {//This goal is not unique!
					throw new System.Exception ("Portals on this level are not connected.");
				}
				uniqueIDs.Add (ins [i].value.portalID);
				int j = 0;
				// The first exit with a matching portalID is taken and the search stops there.
				for (; j < outs.Length; j++) {
					if (ins [i].value.portalID == outs [j].value.portalID) {
						fallManager.AddPortal (GetCell (ins [i].y, ins [i].x), GetCell (outs [j].y, outs [j].x));
						break;
					}
				}
				if (j == outs.Length) {//This goal has no connection!
					throw new System.Exception ("Portals on this level are not connected.");
				}
			}
		};
		connectSquarePortals (portalInRight, portalOutLeft);
		connectSquarePortals (portalInDown, portalOutUp);
	}

	/// <summary>
	/// Spawns cell elements in three passes over the map. Trash goes first, so later passes see
	/// hasTrash and store elements as trash drops instead of placing them. Caterpillar roads come
	/// next and are kept for linking, then every other element that is not a brick element. Nuts
	/// are generated once all shell leaves and trash drops are known, and roads are linked last.
	/// </summary>
	private void LoadCellElements ()
	{
		if (level.LibItem.map.element == null) {
			return;
		}
		Map.Element[] elements = level.LibItem.map.element;
		int length = elements.Length;
		//Booster slot test
		for (int i = 0; i < length; i++) {
			if (elements [i].value.id == CellElementLibrary.ID_TRASH) {
				CellData cell = GetCell (elements [i].y, elements [i].x);
				SpawnCellElement (cell, new CEDParamStruct () {
					id = elements [i].value.id,
					color = elements [i].value.color,
					level = elements [i].value.level,
					delay = elements [i].value.delay,
					period = elements [i].value.period,
					generatesRunes = elements [i].value.generatesRunes,
					count = elements [i].value.count,
					conditionCount = elements [i].value.conditionCount
				});
			}
		}
		//Setup caterpillar roads
		List<CaterpillarRoadCED> allRoads = new List<CaterpillarRoadCED>();
		for (int i = 0; i < length; i++) {
			if (elements [i].value.id == CellElementLibrary.ID_CATERPILLAR_ROAD) {
				CellData cell = GetCell (elements [i].y, elements [i].x);

				// Roads also carry Exit, Order and RoadId, which LinkCaterpillarRoads uses to
				// chain them.
				allRoads.Add(SpawnCellElement (cell, new CEDParamStruct () {
					id = elements [i].value.id,
					color = elements [i].value.color,
					level = elements [i].value.level,
					delay = elements [i].value.delay,
					period = elements [i].value.period,
					generatesRunes = elements [i].value.generatesRunes,
					count = elements [i].value.count,
					conditionCount = elements [i].value.conditionCount,
					Exit = elements[i].value.Exit,
					Order = elements[i].value.Order,
					RoadId = elements[i].value.RoadId
				}) as CaterpillarRoadCED);
			}
		}
		for (int i = 0; i < length; i++) {
			if (elements [i].value.id == CellElementLibrary.ID_LOCUST_GENERATOR) {
				_hasLocust = true;
			}
			// Brick elements are handled later in LoadBrickElements, after the bricks exist. Trash
			// and caterpillar roads were already spawned above.
			if (!BrickElementFactory.IsBrickElement (elements [i].value.id) && elements [i].value.id != CellElementLibrary.ID_TRASH && elements [i].value.id != CellElementLibrary.ID_CATERPILLAR_ROAD) {
				CellData cell = GetCell (elements [i].y, elements [i].x);
				// On a trash cell the element is stored in the trash as a drop instead of being
				// placed on the cell.
				if (cell.hasTrash) {
					((TrashCED)cell.GetElementData (typeof(TrashCED))).AddDrop (new CEDParamStruct () {
						id = elements [i].value.id,
						color = elements [i].value.color,
						level = elements [i].value.level,
						delay = elements [i].value.delay,
						period = elements [i].value.period,
						generatesRunes = elements [i].value.generatesRunes,
						count = elements [i].value.count,
						conditionCount = elements [i].value.conditionCount
					}, false);
				} else {
					// Only this pass passes predefinedColors, and isPregenerated marks the element
					// as coming from the map.
					SpawnCellElement (cell, new CEDParamStruct () {
						id = elements [i].value.id,
						color = elements [i].value.color,
						level = elements [i].value.level,
						delay = elements [i].value.delay,
						period = elements [i].value.period,
						generatesRunes = elements [i].value.generatesRunes,
						count = elements [i].value.count,
						conditionCount = elements [i].value.conditionCount,
						predefinedColors = elements [i].value.predefinedColors,
						isPregenerated = true
					});
				}
			}
		}
		GenerateNuts ();

		if (allRoads.Count > 0) {
			LinkCaterpillarRoads(allRoads);
		}

	}
	/// <summary>
	/// Each segment with Order 0 starts a chain, which DefineCaterpillarRoadNextLink follows
	/// through Order 1, 2 and so on within the same RoadId. A gap in the order ends the chain, so
	/// segments after the gap stay unlinked.
	/// </summary>
	private void LinkCaterpillarRoads(List<CaterpillarRoadCED> allRoads) {
		foreach(CaterpillarRoadCED road in allRoads) {
			if (road.Order == 0) {
				DefineCaterpillarRoadNextLink(road, allRoads);
			}
		}
	}

	/// <summary>
	/// Recursive, one call per segment. Each call scans the list from the start and links the first
	/// segment with the same RoadId and Order + 1 in both directions. For example, road 3 with
	/// orders 0, 1 and 2 becomes 0 → 1 → 2, and the call on 2 finds no order 3 and returns.
	/// </summary>
	private void DefineCaterpillarRoadNextLink(CaterpillarRoadCED targetRoad, List<CaterpillarRoadCED> allRoads) {
		foreach(CaterpillarRoadCED road in allRoads) {
			if (road.RoadId == targetRoad.RoadId && road.Order == targetRoad.Order + 1) {
				targetRoad.nextRoad = road;
				road.prevRoad = targetRoad;
				DefineCaterpillarRoadNextLink(road, allRoads);
				return;
			}
		}
	}

	/// <summary>
	/// Places nuts on shell leaf cells until the nuts generator's totalCount is reached. Nuts
	/// already present count against the total, whether on a shell leaf or as a pregenerated nut
	/// drop in trash. Free shell leaves, on the board or as trash drops, become candidates. For
	/// example, a total of 5 with 2 nuts already placed generates 3. Levels without this generator
	/// get no nuts.
	/// </summary>
	public void GenerateNuts ()
	{
		LevelGeneratorStruct generator = level.LibItem.GetSpecialGeneratorById (SpecialGeneratorLibrary.ID_NUTS);
		if (generator == null) {
			return;
		}
		int numberOfNutsToGenerate = generator.Props.totalCount;
		List<CellData> nutsPossibleCells = new List<CellData> ();
		for (int i = 0; i < cells.Length; i++) {
			if (cells [i].hasTrash) {
				TrashCED trash = cells [i].GetElementData (typeof(TrashCED)) as TrashCED;
				if (trash.HasDrop (CellElementLibrary.ID_PREGNENERATED_NUT)) {
					numberOfNutsToGenerate--;
				} else if (trash.HasDrop (CellElementLibrary.ID_SHELL_LEAF)) {
					nutsPossibleCells.Add (cells [i]);
				}
			} else if (cells [i].hasShellLeaf) {
				if (cells [i].hasNut) {
					numberOfNutsToGenerate--;
				} else {
					nutsPossibleCells.Add (cells [i]);
				}
			}
		}
		if (numberOfNutsToGenerate > 0) {
			for (int i = 0; i < numberOfNutsToGenerate; i++) {
				List<CellData> selectedCells = new List<CellData> ();
				List<int> neigboursNutCount = new List<int> ();
				CellData chosen = null;
				const int CHOISES_COUNT = 5;
				// For each nut, up to five candidates are sampled at random, possibly repeating a
				// cell. Each is scored by how many of its four direct neighbours already hold a
				// nut.
				for (int j = 0; j < CHOISES_COUNT && j < nutsPossibleCells.Count; j++) {
					CellData cell = nutsPossibleCells.GetRandomElement ();
					selectedCells.Add (cell);
					int maximumNeigbours = 0;
					maximumNeigbours += HasNutIn (cell.leftCell) ? 1 : 0;
					maximumNeigbours += HasNutIn (cell.topCell) ? 1 : 0;
					maximumNeigbours += HasNutIn (cell.rightCell) ? 1 : 0;
					maximumNeigbours += HasNutIn (cell.bottomCell) ? 1 : 0;
					neigboursNutCount.Add (maximumNeigbours);
				}
				// Takes the first sampled cell with the fewest nut neighbours, which spreads nuts
				// apart; the strict comparison keeps the earliest cell on ties.
				int minNeigbourCount = int.MaxValue;
				for (int j = 0; j < selectedCells.Count; j++) {
					if (neigboursNutCount [j] < minNeigbourCount) {
						minNeigbourCount = neigboursNutCount [j];
						chosen = selectedCells [j];
					}
				}
				// A candidate is either a board shell leaf or a trash holding a shell leaf drop.
				// The nut goes to the leaf when there is one and otherwise is added to the trash
				// as a drop.
				ShellLeafCED leaf = chosen.GetElementData (typeof(ShellLeafCED)) as ShellLeafCED;
				if (leaf != null) {
					leaf.AddNut ();
				} else {
					TrashCED trash = chosen.GetElementData (typeof(TrashCED)) as TrashCED;
					trash.AddDrop (new CEDParamStruct () {
						id = 31
					}, false);
				}
				// Removing the chosen cell keeps a later nut from landing on it.
				nutsPossibleCells.Remove (chosen);
			}
		}
	}

	/// <summary>
	/// A null neighbour at the board edge counts as no nut; trash counts only when it holds a
	/// pregenerated nut drop.
	/// </summary>
	private bool HasNutIn (CellData cell)
	{
		return (cell != null)
			&& (cell.hasPregeneratedNut
			|| cell.hasNut
			|| (cell.hasTrash && (cell.GetElementData (typeof(TrashCED)) as TrashCED).HasDrop (CellElementLibrary.ID_PREGNENERATED_NUT)));
	}

	/// <summary>
	/// Returns null without touching the cell when param is null or the factory has no element for
	/// param.id. Otherwise the element is initialised before it is added to the cell.
	/// </summary>
	public BaseCellElementData SpawnCellElement (CellData cell, CEDParamStruct param)
	{
		if (param == null) {
			return null;
		}
		BaseCellElementData element = CellElementFactory.GetElement (param.id);
		if (element == null) {
			return null;
		}
		element.Init (cell, this, param);
		cell.AddElement (element);
		return element;
	}

	/// <summary>
	/// Places each map gem on its cell, or into the cell's trash as a drop. Caterpillar gems are
	/// also recorded, and locust gems mark the level as having locust.
	/// </summary>
	private void LoadBricks ()
	{
		if (level.LibItem.map.gem == null) {
			return;
		}
		Map.Gem[] gems = level.LibItem.map.gem;
		int length = gems.Length;
		for (int i = 0; i < length; i++) {
			CellData cell = GetCell (gems [i].y, gems [i].x);
			if (gems [i].value.id == BrickLibrary.ID_CATERPILLAR) {
				// Caterpillar cells are recorded. A locust gem and a locust generator element both
				// mark the level as having locust.
				_caterpillars = _caterpillars ?? new List<CellData> ();
				_caterpillars.Add (cell);
			} else if (gems [i].value.id == BrickLibrary.ID_LOCUST) {
				_hasLocust = true;
			}
			if (cell.hasTrash) {
				(cell.GetElementData (typeof(TrashCED)) as TrashCED).AddDrop (new CEDParamStruct () {
					color = gems [i].value.color,
					id = gems [i].value.id,
					count = gems [i].value.count
				}, true);
			} else {
				SpawnBrick (cell, new BrickParams () {
					color = gems [i].value.color,
					id = gems [i].value.id,
					count = gems [i].value.count,
					isPregenerated = true
				});
			}
		}
	}

	/// <summary>
	/// The brick is fixed to the cell before Load, so loading can see its cell. The cell's
	/// fixedBrick is then set, the brick joins brickList and the listener hears of it, and finally
	/// its state is told that the cell changed. The map loader, the random fill and LoadFromObject
	/// all place bricks through here.
	/// </summary>
	public BrickData SpawnBrick (CellData cell, BrickParams source)
	{
		BrickData brick = new BrickData ();
		brick.FixToCell (cell);
		brick.Load (source, this);
		cell.fixedBrick = brick;
		AddBrick (brick);
		brick.State.OnCellChanged ();
		if (brick.State == null) {
			Debug.Log ("newBrick.State == null");
		}
		return brick;
	}

	/// <summary>
	/// A match counts as avoidable if any of its bricks is randomly colored, because recoloring
	/// that brick can break it. If some match has only fixed-color bricks, FillEmptyCells cannot
	/// remove it and skips rearranging.
	/// </summary>
	private void CheckForUnavoidableMatches ()
	{
		List<BaseMatchData> matches = matchManager.GetMatchList ();
		for (int i = 0; i < matches.Count; i++) {
			bool isMatchFixed = false;
			for (int j = 0; j < matches [i].cells.Count; j++) {
				if (matches [i].cells [j].fixedBrick.isRandomlyColored) {
					isMatchFixed = true;
					break;
				}
			}
			if (!isMatchFixed) {
				_hasUnavoidableMatches = true;
				return;
			}
		}
		_hasUnavoidableMatches = false;
	}

	/// <summary>
	/// Gives each enabled cell that has no brick, does not block bricks and is not empty a random
	/// simple brick, and puts start boost bricks on some of these cells. It then reshuffles or
	/// recolors until there is no match and at least one move, or the pass limit runs out.
	/// shufflableCells and bricks are parallel: bricks[i] belongs to shufflableCells[i].
	/// colorableCells also holds designed bricks marked as randomly colored, which may be recolored
	/// but are never moved.
	/// </summary>
	private void FillEmptyCells ()
	{
		List<CellData> shufflableCells = new List<CellData> ();
		List<CellData> colorableCells = new List<CellData> ();
		List<BrickData> bricks = new List<BrickData> ();
		// For each match, the first brick found in a colorable cell gets a random color, with its
		// current color passed to GetRandomColor. A match with no colorable cell is left as it is.
		Action<List<BaseMatchData>> destroyMatchesAndReloadFlowers = (mList) => {
			for (int i = 0; i < mList.Count; i++) {
				BrickData brickToRecolor = null;
				for (int j = 0; j < mList[i].cells.Count; j++) {
					if (colorableCells.Contains(mList[i].cells[j])) {
						brickToRecolor = mList[i].cells[j].fixedBrick;
						break;
					}
				}
				if (brickToRecolor != null) {
					brickToRecolor.ChangeColor(level.GetRandomColor(
						brickToRecolor.color));
				}
			}
		};
		// Recolors every colored brick in colorableCells; used after a long run of shuffles that
		// found no move.
		Action generateNewColorsForEachBrick = () => {
			for (int i = 0; i < colorableCells.Count; i++) {
				BrickData brick = colorableCells[i].fixedBrick;
				if (brick != null && brick.isColored) {
					brick.ChangeColor(level.GetRandomColor(brick.color));
				}
			}
		};
		
		// Shuffles the parallel brick list and fixes each brick into the shufflable cell at its
		// new index. Only randomly spawned bricks move, and the set of filled cells stays the
		// same.
		Action shuffleSymbols = () => {
			PFExtension.Shuffle<BrickData>(bricks);
			int brickCount = shufflableCells.Count;
			for (int i = 0; i < brickCount; i++) {
				shufflableCells[i].fixedBrick = bricks[i];
				bricks[i].FixToCell(shufflableCells[i]);
			}
		};

		int length = cells.Length;
		for (int i = 0; i < length; i++) {
			if (cells [i].fixedBrick == null
				&& !cells [i].blocksBricks
				&& cells [i].isEnabled
				&& !cells [i].isEmpty) {
				shufflableCells.Add (cells [i]);
				colorableCells.Add (cells [i]);
				// Each new brick is recorded in bricks at the same index as its cell in
				// shufflableCells.
				bricks.Add (SpawnBrick (cells [i], new BrickParams () {
					color = level.GetRandomColor (null).id,
					id = 1
				}));
			}
		}

		for (int i = 0; i < length; i++) {
			if (cells [i].fixedBrick != null
				&& cells [i].fixedBrick.isColored
				&& cells [i].fixedBrick.isRandomlyColored) {
				colorableCells.Add (cells [i]);
			}
		}

		// Brick ids for the chosen start boosts that the boost library lists as brick boosts, in
		// StartBoostList order.
		List<int> boostInstalledBricks = GetStartBoostsInitializationObjects ();

		// Boost bricks can only replace freshly filled bricks; when there are none, the boosts are
		// skipped with a warning.
		if (shufflableCells.Count == 0 && boostInstalledBricks.Count > 0) {
			Debug.LogWarning ("This level doesn't have space for starting boosts. Either leave some cells empty or remove the starting boosts");
		} else {
			List<int> boostInstallationCells = new List<int> ();//Column:0 (int), Row:0, Column:1...

			for (int i = 0; i < boostInstalledBricks.Count; i++) {
				if (boostInstallationCells.Count > i) {
					int column = boostInstallationCells [i * 2];
					int row = boostInstallationCells [i * 2 + 1];
					int j = 0;
					for (; j < cells.Length; j++) {
						if (cells [j].col == column && cells [j].row == row) {
							break;
						}
					}

					ReplaceBrick (cells [j], new BrickParams () {
						id = boostInstalledBricks [i]
					});
				} else {
					// Starts at a random filled cell and walks forward cyclically to the first one
					// holding a SimpleBrickState brick on a cell that does not cover bricks. For
					// example, with 10 cells and a start at 8, it checks 8, 9, 0, 1 and so on.
					// After more than Count steps the index becomes -1 and this boost is dropped.
					int cellInstallIndex = UnityEngine.Random.Range(0, shufflableCells.Count);
					int stuck = 0;
					while (
						!(shufflableCells [cellInstallIndex].fixedBrick.State is SimpleBrickState)
						|| shufflableCells [cellInstallIndex].coversBricks) {
						cellInstallIndex = (cellInstallIndex + 1) % shufflableCells.Count;
						if(++stuck > shufflableCells.Count) {
							cellInstallIndex = -1;
							break;
						}
					}
					if (cellInstallIndex >= 0) {
						ReplaceBrick(shufflableCells [cellInstallIndex], new BrickParams () {
							id = boostInstalledBricks [i]
						});
						// Keeps the parallel list pointing at the boost brick, so a later shuffle
						// moves it rather than the removed simple brick.
						bricks [cellInstallIndex] = shufflableCells [cellInstallIndex].fixedBrick;
					}
				}
			}
		}
		int rearrangeCount = 0;
		swapManager.swapSearchManager.RefreshMoves();

		int shufflesWithoutTransformations = 0;
		// Each pass either recolors one brick per current match or, when there are no matches,
		// stops once a move exists and otherwise shuffles.
		for (; !_hasUnavoidableMatches && rearrangeCount < MAX_REARRANGE_COUNT; rearrangeCount++) {
			List<BaseMatchData> markedMatches = matchManager.GetMatchList ();
			if (markedMatches.Count == 0) {
				swapManager.swapSearchManager.RefreshMoves ();
				if (swapManager.swapSearchManager.HasAvailableMoves ()) {
					break;
				}
				if (shufflesWithoutTransformations > MAX_SHUFFLES_WITHOUT_RECOLORS) {
					shufflesWithoutTransformations = 0;
					generateNewColorsForEachBrick();
				}
				shuffleSymbols();
				shufflesWithoutTransformations++;
				continue;
			}
			// Finding matches resets the count of shuffles without a move.
			shufflesWithoutTransformations = 0;
			destroyMatchesAndReloadFlowers(markedMatches);
		}
		// rearrangeCount equals the limit only when the loop ran out without breaking.
		if (rearrangeCount == FieldData.MAX_REARRANGE_COUNT) {
			UnityEngine.Debug.Log("3: This field was extremely hard to arrange");
		}
		if (rearrangeCount > 10) {
			UnityEngine.Debug.Log(((rearrangeCount > 100 ? "3:" : string.Empty) 
				+ " Rearranged field " + rearrangeCount + " times."));
		}
	}

	private List<int> GetStartBoostsInitializationObjects ()
	{
		var boostInstalledBricks = new List<int> ();
		foreach (BoostLibItem bi in level.StartBoostList) {
			if (BoostLibrary.BrickStartBoosts.IndexOf (bi.id) != -1) {
				boostInstalledBricks.Add (BoostLibrary.BrickIdByBoostId (bi.id));
			}
		}
		return boostInstalledBricks;
	}

	/// <summary>
	/// Attaches brick elements to the brick on each listed cell, or stores them as trash drops.
	/// SpawnBrickElement returns null on a cell with no brick, so such an element is not placed.
	/// </summary>
	private void LoadBrickElements ()
	{
		Map.Element[] elements = level.LibItem.map.element;
		if (elements == null) {
			return;
		}
		int length = elements.Length;
		for (int i = 0; i < length; i++) {
			if (BrickElementFactory.IsBrickElement (elements [i].value.id)) {
				CellData cell = GetCell (elements [i].y, elements [i].x);
				if (cell.hasTrash) {
					(cell.GetElementData (typeof(TrashCED)) as TrashCED).AddDrop (new CEDParamStruct () {
						level = elements [i].value.level,
						color = elements [i].value.color,
						id = elements [i].value.id
					}, false);
				} else {
					SpawnBrickElement (cell.fixedBrick, new BrickParams () {
						id = elements [i].value.id
					});
				}
			}
		}
	}
	
	/// <summary>
	/// Returns null for a null brick; otherwise the element is initialised before it is added to
	/// the brick.
	/// </summary>
	public IBrickElement SpawnBrickElement (BrickData brick, BrickParams source)
	{
		if (brick == null) {
			return null;
		}
		IBrickElement element = BrickElementFactory.GetElementByID (source.id);
		element.Init (brick, this, source);
		brick.AddBrickElement (element);
		return element;
	}

	private void PlaceAdditionalElements ()
	{
	}

	/// <summary>
	/// Rows run 0 to 7 and columns 0 to 11. Only with checkLimits does a coordinate outside the
	/// board return null; without it, the array index throws.
	/// </summary>
	public CellData GetCell (int row, int col, bool checkLimits = false)
	{
		if (checkLimits) {
			if (row < 0 || col < 0 || row >= 8 || col >= 12) {
				return null;
			}
		}
		return cellRows [row] [col];
	}

	public void Start ()
	{
		fallManager.Start ();
	}

	/// <summary>
	/// Each tick advances only the first unsettled stage. Falls and swaps come first, and both may
	/// update in one tick. Next come reopening portals after a fall caused by closing them, then
	/// closing open portals after a user swap, then matches, then delayed effects, then actors if
	/// the user swapped, and finally listener.OnStable. OnTempStable fires on every tick where
	/// falls, swaps, portals and matches are settled, even while effects still run.
	/// </summary>
	public void Update (int timePassed)
	{
		if (!level.endTurnManager.userMadeSwap) {
			_canClosePortals = true;
		}
		if (!fallManager.IsStable || !swapManager.IsStable) {
			if (!fallManager.IsStable) {
				fallManager.Update (timePassed);
			}
			if (!swapManager.IsStable) {
				swapManager.Update (timePassed);
			}
		} else if (_needOpenPortalsAfterFall) {
			_needOpenPortalsAfterFall = false;
			fallManager.OpenPortals();
			// Keeps the next tick from closing the portals that were just opened.
			_canClosePortals = false;
		} else if (fallManager.HasOpenedPortals () && level.endTurnManager.userMadeSwap && _canClosePortals) {
			fallManager.ClosePortalsAndUpdateFalls ();
			// If closing the portals set bricks falling, they are reopened once that fall settles.
			_needOpenPortalsAfterFall = !fallManager.IsStable;
		} else if (!matchManager.IsStable) {
			_canClosePortals = true;
			matchManager.Update (timePassed);
		} else {
			_canClosePortals = true;
			if (listener != null) {
				listener.OnTempStable ();
			}
			if (!delayedEffectManager.IsStable) {
				delayedEffectManager.Update (timePassed);
			} else if (level.endTurnManager.userMadeSwap && !actorManager.IsStable) {
				actorManager.Update (timePassed);
			} else if (listener != null) {
				listener.OnStable ();
			}
		}
	}

	/// <summary>
	/// Resets board contents while keeping the cell objects and managers: cells, brickList and most
	/// managers are cleared, and belkaManager is dropped. The limit fields go back to a range with
	/// mins above maxes, and the locust and unavoidable-match flags are reset.
	/// </summary>
	public void Clear ()
	{
		foreach (CellData cell in cells) {
			cell.Clear ();
		}

		brickList.Clear ();

		fallManager.Clear ();
		generationManager.Clear ();
		fogManager.Clear ();
		flyManager.Clear ();
		starManager.Clear ();
		locustManager.Clear ();
		actorManager.Clear ();
		catManager.Clear ();
		belkaManager = null;
		whaleManager.Clear ();
		delayedEffectManager.Clear ();
		swapManager.Clear ();
		timerBombManager.Clear ();
		matchManager.Clear ();
		runeManager.Clear ();
		fishManager.Clear ();
		bailerManager.Clear ();

		_caterpillars = null;
		_hasLocust = false;
		_maxCellRow = 0;
		_maxCellCol = 0;
		_minCellRow = 8;
		_minCellCol = 12;
		_colCount = 0;
		_hasUnavoidableMatches = false;
	}

	/// <summary>
	/// Drops the cell arrays and the listener and releases the fall manager; after this, methods
	/// that read cells or fallManager cannot run.
	/// </summary>
	public void Cleanup ()
	{
		cells = null;
		cellRows = null;
		cellCols = null;
		listener = null;
		fallManager.Cleanup ();
		fallManager = null;
	}

	/// <summary>
	/// Checks the same stages Update walks through, except portals; actor state counts only when
	/// the user made a swap.
	/// </summary>
	public bool IsStable {
		get {
			if (fallManager.IsStable
				&& swapManager.IsStable
				&& matchManager.IsStable
				&& delayedEffectManager.IsStable
				&& (!level.endTurnManager.userMadeSwap || actorManager.IsStable)) {
				return true;
			}
			return false;
		}
	}

	public void AddBrick (BrickData brick)
	{
		brickList.AddLast (brick);
		if (listener != null) {
			listener.OnFieldBrickAdded (brick);
		}
	}

	public int MinCellCol {
		get {
			return _minCellCol;
		}
	}

	public int MaxCellCol {
		get {
			return _maxCellCol;
		}
	}

	public int MinCellRow {
		get {
			return _minCellRow;
		}
	}

	public int MaxCellRow {
		get {
			return _maxCellRow;
		}
	}

	/// <summary>
	/// Scores the brick, notifies the listener, counts it for conditions and per-color totals, and
	/// detaches it, as SimpleBlowBrick does. It also advances the flower pot and the collected
	/// bailer count. Instead of a short lock on its own cell, it locks all falls.
	/// </summary>
	public void BailerBlowBrick(BrickData brick, bool isForcedSimple = false) {
		if (brick == null) {
			return;
		}
		// A brick caught mid-fall is landed first so it has a cell to be removed from.
		if (brick.FixedCell == null) {
			fallManager.ForceLandBrick (brick);
		}
		level.ChangeScore (brick.libItem.points);
		if (listener != null) {
			listener.OnBrickBlow (brick);
		}
		brick.OnBlow ();
		FlowerPotConditionData condition = level.conditionManager.FlowerPot;
		// Read before IncrementCollectedCount, so it is true for the bailer that completes the
		// pot; with BAILERS_PER_POT of 3, the third bailer sees 2 collected.
		bool isLastBailer = bailerManager.BailersCollected == BailerBrickGenerator.BAILERS_PER_POT - 1;
		condition.IncreaseFlowerStage ();
		level.conditionManager.CountByBrickBlow (brick);
		bailerManager.IncrementCollectedCount ();
		CellData cell = brick.FixedCell;
		// The last bailer of a pot locks falls for 2200 instead of 1500.
		if (!isLastBailer) {
			fallManager.LockAll (1500);
		} else {
			fallManager.LockAll (2200);
		}
		
		if (brick.color != null) {
			if (level.brickBlows.ContainsKey (brick.color.id)) {
				level.brickBlows [brick.color.id]++;
			} else {
				level.brickBlows.Add (brick.color.id, 1);
			}
		}
		if (onBlowBrick != null) {
			onBlowBrick (brick);
		}
		brick.OnRemove (isForcedSimple);
		cell.fixedBrick = null;
		TriggerManagers (brick);
		RemoveBrick (brick);
		brick.Clear ();
		// Once the brick is gone, a caterpillar interested in this cell reserves it if it can
		// still move here, and its interest passes to the next cell on its path.
		if (cell.interestedCaterpillar != null && cell.interestedCaterpillar.TestIsValidForMovement(cell, true)) {
			cell.isReservedForCaterpillar = true;
			if (cell.NextCaterpillarCell != null) {
				cell.NextCaterpillarCell.interestedCaterpillar = cell.interestedCaterpillar;
				cell.NextCaterpillarCell.CheckCaterpillarReservation();
			}
		}
	}
	
	/// <summary>
	/// Lands a falling brick, then scores it, notifies the listener, counts conditions and
	/// per-color blow totals, and fires onBlowBrick. It then detaches the brick, triggers the
	/// managers, removes it from brickList and clears it. The freed cell gets a random fall lock
	/// from 150 to 169, since Random.Range excludes the int maximum.
	/// </summary>
	public void SimpleBlowBrick (BrickData brick, bool isForcedSimple = false)
	{
		if (brick == null) {
			return;
		}
		if (brick.FixedCell == null) {
			fallManager.ForceLandBrick (brick);
		}
		level.ChangeScore (brick.libItem.points);
		if (listener != null) {
			listener.OnBrickBlow (brick);
		}
		brick.OnBlow ();
		
		level.conditionManager.CountByBrickBlow (brick);
		if (brick.color != null) {
			if (level.brickBlows.ContainsKey (brick.color.id)) {
				level.brickBlows [brick.color.id]++;
			} else {
				level.brickBlows.Add (brick.color.id, 1);
			}
		}
		if (onBlowBrick != null) {
			onBlowBrick (brick);
		}
		// The cell is captured before teardown so it can be locked and offered to a caterpillar
		// afterwards.
		CellData cell = brick.FixedCell;
		brick.OnRemove (isForcedSimple);
		cell.fixedBrick = null;
		TriggerManagers (brick);
		RemoveBrick (brick);
		brick.Clear ();
		fallManager.SetCellLockTimeout (cell, UnityEngine.Random.Range(150, 170));
		if (cell.interestedCaterpillar != null && cell.interestedCaterpillar.TestIsValidForMovement(cell, true)) {
			cell.isReservedForCaterpillar = true;
			if (cell.NextCaterpillarCell != null) {
				cell.NextCaterpillarCell.interestedCaterpillar = cell.interestedCaterpillar;
				cell.NextCaterpillarCell.CheckCaterpillarReservation();
			}
		}
	}
	
	/// <summary>
	/// Removes a brick without scoring, blow events, condition counts or onBlowBrick, but still
	/// triggers the managers and briefly locks the cell. Here the caterpillar reservation skips
	/// TestIsValidForMovement and does not pass interest to the next cell. ReplaceBrick uses this
	/// with isForcedSimple set.
	/// </summary>
	public void SimpleRemoveBrick (BrickData brick, bool isForcedSimple = false)
	{
		if (brick == null) {
			return;
		}
		if (brick.FixedCell == null) {
			fallManager.ForceLandBrick (brick);
		}
		CellData cell = brick.FixedCell;
		brick.OnRemove (isForcedSimple);
		cell.fixedBrick = null;
		TriggerManagers (brick);
		RemoveBrick (brick);
		brick.Clear ();
		fallManager.SetCellLockTimeout (cell, UnityEngine.Random.Range(150, 170));
		if (cell.interestedCaterpillar != null) {
			cell.isReservedForCaterpillar = true;
			if (cell.NextCaterpillarCell != null) {
				cell.NextCaterpillarCell.CheckCaterpillarReservation();
			}
		}
	}
	/// <summary>
	/// Runs after the cell's fixedBrick is cleared and before the brick leaves brickList.
	/// </summary>
	private void TriggerManagers (BrickData brick)
	{
		matchManager.Trigger (brick);
		locustManager.Trigger (brick);
		runeManager.Trigger (brick);
		timerBombManager.Trigger (brick);
		catManager.Trigger (brick);
	}

	public void RemoveBrick (BrickData brick)
	{
		brickList.Remove (brick);
		if (listener != null) {
			listener.OnFieldBrickRemoved (brick);
		}
	}

	public int ColCount {
		get {
			return _colCount;
		}
	}

	public int RowCount {
		get {
			return _rowCount;
		}
	}

	/// <summary>
	/// Replaces the cell's brick with a new one built from param. The cell's fall lock is held
	/// across the removal, so nothing falls into the emptied cell before the new brick is placed;
	/// the placement steps mirror SpawnBrick.
	/// </summary>
	public void ReplaceBrick (CellData cell, BrickParams param)
	{
		bool lockedCell = false;
		if (cell.fixedBrick != null) {
			fallManager.AddCellFallLock (cell);
			SimpleRemoveBrick (cell.fixedBrick, true);
			lockedCell = true;
		}
		BrickData brick = new BrickData ();
		brick.FixToCell (cell);
		brick.Load (param, this);
		cell.fixedBrick = brick;
		AddBrick (brick);
		brick.State.OnCellChanged ();
		if (lockedCell) {
			fallManager.RemoveCellFallLock (cell);
		}
	}

	/// <summary>
	/// Shows one of the top-ranked moves from the last RefreshMoves; does nothing when hints are
	/// disabled or no move is known.
	/// </summary>
	public void ShowHint ()
	{
		if (disableHints) {
			return;
		}
		List<MoveData> availableMoves = swapManager.swapSearchManager.AvailableMoves;
		if (availableMoves != null && availableMoves.Count > 0) {
			MoveData best = ChooseRandomBestMove (availableMoves);
			if (best != null) {
				best.ShowHint ();
			}
		}
	}

	/// <summary>
	/// Keeps every move tied with the current best, treating a negative CompareByRank result as
	/// better. For example, comparing A, then B (better), then C (equal to B) leaves [B, C], and
	/// one of them is returned at random.
	/// </summary>
	private MoveData ChooseRandomBestMove (List<MoveData> moves)
	{
		List<MoveData> bestSoFar = new List<MoveData> ();
		foreach (MoveData move in moves) {
			if (bestSoFar.Count == 0) {
				bestSoFar.Add (move);
				continue;
			}
			int comparison = MoveData.CompareByRank (move, bestSoFar [0]);
			if (comparison < 0) {
				bestSoFar.Clear ();
				bestSoFar.Add (move);
			} else if (comparison == 0) {
				bestSoFar.Add (move);
			}
		}
		return bestSoFar.GetRandomElement ();
	}

	/// <summary>
	/// Removal for reloading: no scoring, no manager triggers and no fall lock. A brick without a
	/// cell is still taken out of brickList.
	/// </summary>
	public void SimpleClearBrick (BrickData brick)
	{
		CellData cell = brick.FixedCell;
		brick.OnRemove (true);
		if (cell != null) {
			cell.fixedBrick = null;
		}
		RemoveBrick (brick);
		brick.Clear ();
	}
	
	/// <summary>
	/// Writes bricks and cell elements as parallel lists, where brickCells[i] and elementCells[i]
	/// hold (row, col) in Vector2 x and y for bricks[i] and elements[i]. Throws if a brick has no
	/// fixed cell, so only a board with no brick in mid-fall can be saved.
	/// </summary>
	public FieldSaveData SaveToObject ()
	{
		List<BrickParams> bricks = new List<BrickParams> ();
		List<UnityEngine.Vector2> brickCells = new List<UnityEngine.Vector2> ();
		for (LinkedListNode<BrickData> node = brickList.First; node != null; node = node.Next) {
			if (node.Value.FixedCell == null) {
				throw new Exception ();
			}
			brickCells.Add (new UnityEngine.Vector2 (node.Value.FixedCell.row, node.Value.FixedCell.col));
			bricks.Add (node.Value.SaveToObject ());
		}
		List<CEDParamStruct> elements = new List<CEDParamStruct> ();
		List<UnityEngine.Vector2> elementCells = new List<UnityEngine.Vector2> ();
		int length = cells.Length;
		// Cells are walked in row-major order and each cell's elements in list order, so
		// LoadFromObject recreates them in that order.
		for (int i = 0; i < length; i++) {
			int elementInsideSellCount = cells [i].elements.Count;
			for (int j = 0; j < elementInsideSellCount; j++) {
				elementCells.Add (new UnityEngine.Vector2 (cells [i].row, cells [i].col));
				elements.Add (cells [i].elements [j].SaveToObject ());
			}
		}
		return new FieldSaveData () {
			bricks = bricks,
			brickCells = brickCells,
			elements = elements,
			elementCells = elementCells,
			fog = fogManager.SaveToObject (),
			locust = locustManager.SaveToObject (),
			fly = flyManager.SaveToObject (),
			star = starManager.SaveToObject (),
			fish = this.fishManager.SaveToObject (),
			bailer = bailerManager.SaveToObject (),
			additionalTime = additionalTimeManager.SaveToObject (),
			rune = runeManager.SaveToObject (),
			timerBombs = timerBombManager.SaveToObject ()
		};
	}
	
	/// <summary>
	/// Falls are suppressed while old bricks and elements are removed and the saved elements are
	/// spawned, and roads are relinked. Saved bricks are then spawned with falls enabled. Finally
	/// fall links and available moves are refreshed and the manager states are restored.
	/// </summary>
	public void LoadFromObject (FieldSaveData file)
	{
		fallManager.dontTriggerFalls = true;
		// Bricks are copied out first, because SimpleClearBrick removes from brickList while the
		// linked list is being walked.
		List<BrickData> fieldBricks = new List<BrickData>();
		for (LinkedListNode<BrickData> node = brickList.First; node != null; node = node.Next) {
			fieldBricks.Add(node.Value);
		}
		for(int i = 0; i < fieldBricks.Count; i++) {
			SimpleClearBrick(fieldBricks [i]);
		}
			
		timerBombManager.Clear ();

		for(int j = 0; j < cells.Length; ++j) {
			cells[j].interestedCaterpillar = null;
			cells[j].isReservedForCaterpillar = false;
			while (cells [j].elements.Count > 0) {
				cells [j].RemoveElement (cells [j].elements [0]);
			}
		}

		catManager.Clear ();
		belkaManager = null;
		whaleManager.Clear ();
		// Roads are chained again before the bricks come back, so a caterpillar sees its road.
		List<CaterpillarRoadCED> roads = new List<CaterpillarRoadCED> ();
		for (int i = 0; i < file.elements.Count; i++) {
			// Vector2 x holds the row and y the column, as SaveToObject wrote them; the cast keeps
			// only road elements for linking.
			CaterpillarRoadCED road = SpawnCellElement (GetCell ((int)file.elementCells [i].x, (int)file.elementCells [i].y), file.elements [i]) as CaterpillarRoadCED;
			if (road != null) {
				roads.Add (road);
			}
		}
		LinkCaterpillarRoads (roads);
		fallManager.dontTriggerFalls = false;
		for (int i = 0; i < file.bricks.Count; i++) {
			SpawnBrick (GetCell ((int)file.brickCells [i].x, (int)file.brickCells [i].y), file.bricks [i]);
		}
		fallManager.UpdateCellsFallLinks ();
		swapManager.swapSearchManager.RefreshMoves();
		fogManager.LoadFromObject (file.fog);
		locustManager.LoadFromObject (file.locust);
		flyManager.LoadFromObject (file.fly);
		starManager.LoadFromObject (file.star);
		fishManager.LoadFromObject (file.fish);
		bailerManager.LoadFromObject (file.bailer);
		additionalTimeManager.LoadFromObject (file.additionalTime);
		runeManager.LoadFromObject (file.rune);
		timerBombManager.LoadFromObject (file.timerBombs);
	}

	/// <summary>
	/// The primary cell is passed as a CellData and the secondary one by row and column.
	/// </summary>
	public void TryToSwap (MoveData move, bool isInstant = false)
	{
		swapManager.TryToSwap (
			GetCell (move.primarySwapCell.row, move.primarySwapCell.col), 
			move.secondarySwapCell.row, 
			move.secondarySwapCell.col, 
			isInstant
		);
	}
}
