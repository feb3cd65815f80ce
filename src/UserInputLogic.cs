/*
 * Turns pointer events from the field's hit area into brick selection, tap-to-swap, drag-to-swap
 * and double-click actions. Each tick it also decides whether the level is finished, whether to
 * show a hint and whether to save. Start subscribes to the hit area's delegates and Finish or
 * Pause unsubscribes them, so the handlers receive input only between those calls. Swaps go
 * through TryMakeSwap, which applies tutorial restrictions and clamps the target to an adjacent
 * cell before passing it to the field's swap manager.
 */
using DG.Tweening;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class UserInputLogic : IInputLogic
{
    /// <summary>
    /// Uses the same units as the timePassed values subtracted in HandleHints. The client setting
    /// is multiplied by 1000; without client settings the delay is 9000.
    /// </summary>
    public static int hintDelay = SettingsLibrary.Instance.client != null ? SettingsLibrary.Instance.client.hintDelay * 1000 : 9000;
    /// <summary>
    /// Set when a slide or tap swap happens; it stops the same press from also selecting a brick.
    /// Mouse-up and the end of OnFieldClick clear it.
    /// </summary>
    private bool _hasBeenSwaped;
    private IBrickHighlighter _brickHighlighter;

    protected MainLogic mainLogic;
    protected LevelData level;
    protected CellData clickSourceCell;
    protected FieldViewHitArea fieldSpace;
    protected CellData swapSourceCell;
    protected CellData feedbackCell;

    protected bool mouseIsDown;
    protected bool mouseMoved;

    protected bool isPaused;

    /// <summary>
    /// Countdown to the next hint. Turns and NotifyUserIsActive reset it to hintDelay.
    /// </summary>
    protected int timeUntilHint;
    protected bool wasFieldStable;
    /// <summary>
    /// Last seen boost-use count. A change in the level's count triggers a save-slot advance and a
    /// save.
    /// </summary>
    protected int lastBoostCount;
    protected int lastTurnCount;
    protected bool needsSave;

    private float _lastClickTime;
    private CellData _lastClickedCell;

    public UserInputLogic(MainLogic mainLogic, LevelData level, FieldViewHitArea fieldSpace, Transform highlighter, IBrickHighlighter brickHighlighter)
    {
        this.mainLogic = mainLogic;
        this.level = level;
        this.fieldSpace = fieldSpace;
        _brickHighlighter = brickHighlighter;
    }

    public void Start()
    {
        fieldSpace.mouseDownDelegate += OnFieldMouseDown;
        fieldSpace.mouseUpDelegate += OnFieldMouseUp;
        fieldSpace.mouseDragDelegate += OnFieldMouseDrag;
        isPaused = false;

        wasFieldStable = true;
        // The first hint waits twice the usual delay; with the fallback delay that is 18000.
        timeUntilHint = hintDelay * 2;
        lastBoostCount = 0;
        lastTurnCount = 0;
        // Forces one save on the first stable tick after Start.
        needsSave = true;
    }

    public void Finish()
    {
        // Restores normal game speed as input stops.
        Time.timeScale = 1f;
        fieldSpace.mouseDownDelegate -= OnFieldMouseDown;
        fieldSpace.mouseUpDelegate -= OnFieldMouseUp;
        fieldSpace.mouseDragDelegate -= OnFieldMouseDrag;
    }

    public void Pause()
    {
        // The isPaused guard keeps handlers from being subscribed twice or unsubscribed twice.
        if (isPaused)
        {
            return;
        }

        fieldSpace.mouseDownDelegate -= OnFieldMouseDown;
        fieldSpace.mouseUpDelegate -= OnFieldMouseUp;
        fieldSpace.mouseDragDelegate -= OnFieldMouseDrag;
        isPaused = true;
    }

    public void Resume()
    {
        if (!isPaused)
        {
            return;
        }

        fieldSpace.mouseDownDelegate += OnFieldMouseDown;
        fieldSpace.mouseUpDelegate += OnFieldMouseUp;
        fieldSpace.mouseDragDelegate += OnFieldMouseDrag;
        isPaused = false;
    }

    public void NotifyUserIsActive()
    {
        timeUntilHint = hintDelay;
    }

    public void Update(int timePassed)
    {
        // Completion is decided only when the level is finished and both the field and the
        // timeline have settled.
        if (level.field.IsStable && level.timeLineManager.IsStable && level.isFinished)
        {
            TryComplete();
        }

        if (!level.isFinished)
        {
            TryUpdateInput(timePassed);
        }
    }

    protected void TryComplete()
    {
        if (level.isConditionsComplete)
        {
            // Met conditions end the level as a success. Otherwise a failed restriction (type 0 or
            // higher) goes to the decision logic; with neither, nothing happens and the check
            // repeats next tick.
            level.AbortPlaying();
            mainLogic.isFinished = true;
            mainLogic.isSuccess = true;
            return;
        }
        if (level.FailedRestrictionType >= 0)
        {
            mainLogic.DecisionLogic.OnRestrictionFailed();
            return;
        }
    }

    protected void TryUpdateInput(int timePassed)
    {
        // Input is held back after the main conditions are complete until the final effect has
        // played.
        if (!level.isMainConditionsComplete || level.isFinalEffectDone)
        {
            UpdateInput(timePassed);
        }
    }

    protected void UpdateInput(int timePassed)
    {
        // A queued rewind uses the whole tick and counts as a boost locally before the rewind
        // runs.
        if (level.RewindEnqueued)
        {
            lastBoostCount++;
            mainLogic.Rewind();
            return;
        }

        var isStable = mainLogic.Level.field.IsStable && mainLogic.Level.timeLineManager.IsStable;

        // wasFieldStable changes only on a transition, so the hint countdown runs only while the
        // field and timeline are stable.
        if (!wasFieldStable && isStable)
        {
            HandleBecomesStable();
        }
        else if (wasFieldStable && !isStable)
        {
            HandleBecomesUnstable();
        }

        if (wasFieldStable && !isPaused)
        {
            HandleHints(timePassed);
        }

        if (isStable)
        {
            HandleSave();
        }

        HandleDebugTimeScale();
    }

    private bool CreateDebugBoostHandle()
    {
        if (!Debug.isDebugBuild)
        {
            return false;
        }

        if (Input.GetKeyDown(KeyCode.G))
        {
            return CreateDebugBoost(BoostLibrary.ID_ACTION_FREE_SWAP);
        }
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            return CreateDebugBoost(BoostLibrary.ID_REWIND);
        }

        return false;
    }

    private bool CreateDebugBoost(int boostId)
    {
        var library = BoostLibrary.Instance;
        var boost = library.GetItem(boostId);

        if (boost == null)
        {
            return false;
        }
        
        // The debug boost goes through the same click path as the boost panel.
        LevelScreen.Instance.ProcessBoostItemClick(boost);
        
        return true;
    }

    private void HandleBecomesUnstable()
    {
        wasFieldStable = false;
    }

    private void HandleBecomesStable()
    {
        wasFieldStable = true;
    }

    private void HandleHints(int timePassed)
    {
        timeUntilHint -= timePassed;
        if (timeUntilHint <= 0)
        {
            // After a hint is shown the countdown restarts at hintDelay, so hints repeat while the
            // player is idle.
            level.field.ShowHint();
            timeUntilHint = hintDelay;
        }
    }

    private void HandleSave()
    {
        var turnsPassed = false;
        // A new turn resets the hint countdown, advances the save slot and saves with the turn
        // flag set. A new boost use also advances the slot, so a turn and a boost in the same tick
        // advance it twice but save only once.
        if (lastTurnCount != level.turnsPassed)
        {
            lastTurnCount = level.turnsPassed;
            timeUntilHint = hintDelay;
            needsSave = true;
            mainLogic.AdvanceSaveSlot();

            turnsPassed = true;
        }

        if (lastBoostCount != level.endTurnManager.boostsUsed)
        {
            lastBoostCount = level.endTurnManager.boostsUsed;

            mainLogic.AdvanceSaveSlot();
            needsSave = true;
        }

        if (needsSave)
        {
            needsSave = false;
            mainLogic.Save(turnsPassed);
        }
    }


    public bool ContinueAfterFail { get; set; }

    public void ClearBrickHighlight()
    {
        clickSourceCell = null;
        _brickHighlighter.Hide();
    }

    protected void TryMakeSwap(CellData fromCell, int toRow, int toCol)
    {
        // Swaps are ignored while a boost is active.
        if (level.ActiveBoost != null)
        {
            return ;
        }
        
        // In a tutorial an empty allow-list blocks every swap. Otherwise each listed cell matching
        // the source or the raw target adds one, and two matches are required. For example, the
        // list (1,1),(1,2) with a swap from (1,1) to (1,2) gives 2. The check uses the target
        // before clamping.
        if (TutorialUtility.allowedOnlyInteraction != null)
        {
            if (TutorialUtility.allowedOnlyInteraction.Count == 0)
            {
                return;
            }
            
            int counter = 0;
            foreach (Cell cell in TutorialUtility.allowedOnlyInteraction)
            {
                if (
                (cell.col == fromCell.col && cell.row == fromCell.row) 
                 ||
                 (cell.col == toCol && cell.row == toRow))
                {
                    counter++;
                }
            }

            if (counter < 2)
            {
                return ;
            }
        }
        // Each axis is clamped to one step from the source. A drag from (2,2) to (4,2) becomes
        // (3,2); from (2,2) to (4,5) it becomes (3,3).
        if (toRow > fromCell.row)
        {
            toRow = fromCell.row + 1;
        }

        if (toRow < fromCell.row)
        {
            toRow = fromCell.row - 1;
        }

        if (toCol > fromCell.col)
        {
            toCol = fromCell.col + 1;
        }

        if (toCol < fromCell.col)
        {
            toCol = fromCell.col - 1;
        }


        level.field.swapManager.TryToSwap(fromCell, toRow, toCol, false);
        // Marking the swap stops the click that ends this press from selecting a new brick.
        _hasBeenSwaped = true;

        ClearBrickHighlight();
    }

    /// <summary>
    /// Cells are 1.1 units times fieldScale wide, and the half-cell offset (0.55 times fieldScale)
    /// centres the first cell on zero. Negative input maps to -1000 so it never lands on a real cell.
    /// </summary>
    protected int PixToCell(float pix)
    {
        pix += 0.55f * BaseFieldView.fieldScale;
        // With fieldScale 1, x = 0 maps to cell 0, x = 1.1 to cell 1 (1.65 / 1.1 = 1.5), and x =
        // -0.6 to -1000.
        return pix < 0 ? -1000 : Mathf.FloorToInt(pix / (1.1f * BaseFieldView.fieldScale));
    }

    private void OnFieldMouseDown(float x, float y)
    {
        // Returns only when both the field and the timeline are unstable.
        if (!level.field.IsStable && !level.timeLineManager.IsStable)
        {
            return;
        }

        var row = PixToCell(y);
        var col = PixToCell(x);

        swapSourceCell = level.field.GetCell(row, col);
        // In debug builds a held modifier key turns the press into a cheat action and ends it
        // here.
        if (TryMakeDebugTransform(swapSourceCell))
        {
            return;
        }

        feedbackCell = swapSourceCell;
        if (feedbackCell != null && feedbackCell.HasFeedback)
        {
            feedbackCell.FeedbackOn();
        }

        // The press starts both the drag feedback and the slide-swap source.
        mouseIsDown = true;
    }

    private void OnFieldMouseUp(float x, float y)
    {
        var row = PixToCell(y);
        var col = PixToCell(x);

        var endedCell = level.field.GetCell(row, col);
        // A release on the cell where the press began counts as a click. This includes a press and
        // release both outside the field, where both lookups give null.
        if (swapSourceCell == endedCell)
        {
            OnFieldClick(x, y);
        }

        swapSourceCell = null;
        _hasBeenSwaped = false;

        if (feedbackCell != null && feedbackCell.HasFeedback)
        {
            feedbackCell.FeedbackOff();
        }

        feedbackCell = null;
        mouseIsDown = false;
    }

    private void OnFieldMouseDrag(float x, float y)
    {
        if (!level.field.IsStable || level.isFinished || !level.timeLineManager.IsStable)
        {
            return;
        }

        mouseMoved = true;
        var row = PixToCell(y);
        var col = PixToCell(x);
        var overCell = level.field.GetCell(row, col);
        mouseMoved = false;

        // The press feedback follows the pointer, turning off on the cell it leaves and on on the
        // cell it enters.
        if (mouseIsDown && overCell != feedbackCell)
        {
            if (feedbackCell != null && feedbackCell.HasFeedback)
            {
                feedbackCell.FeedbackOff();
            }

            feedbackCell = overCell;
            if (feedbackCell != null && feedbackCell.HasFeedback)
            {
                feedbackCell.FeedbackOn();
            }
        }

        //Slide swap
        if (swapSourceCell != null)
        {
            var hoveredRow = PixToCell(y);
            var hoveredCol = PixToCell(x);

            if (hoveredRow != swapSourceCell.row || hoveredCol != swapSourceCell.col)
            {
                TryMakeSwap(swapSourceCell, hoveredRow, hoveredCol);
                // Clearing the source allows only one slide swap per press.
                swapSourceCell = null;
            }
        }
    }

    private bool HandleDoubleClick(int row, int col)
    {
        var cell = level.field.GetCell(row, col);
        var time = Time.time;
        // The same non-null cell clicked again within 0.5 s of Time.time is a double click. In a
        // tutorial the cell must also appear in the allow-list.
        if (cell != null && _lastClickedCell == cell)
        {
            if (Time.time - _lastClickTime < 0.5f)
            {
                if (TutorialUtility.allowedOnlyInteraction != null)
                {
                    if (TutorialUtility.allowedOnlyInteraction.Count == 0)
                    {
                        return false;
                    }

                    int counter = 0;
                    foreach (Cell cell1 in TutorialUtility.allowedOnlyInteraction)
                    {
                        if (
                            (cell1.col == col && cell1.row == row)
                        )
                        {
                            counter++;
                        }
                    }

                    if (counter < 1)
                    {
                        return false;
                    }
                }

                mainLogic.DecisionLogic.OnCellDoubleCLick(cell);
                return true;
            }
        }

        // Any click that is not a double click becomes the reference for the next one.
        _lastClickTime = time;
        _lastClickedCell = cell;
        return false;
    }

    private void OnFieldClick(float x, float y)
    {
        if (!level.field.IsStable || level.isFinished || !level.timeLineManager.IsStable)
        {
            // Clearing the last clicked cell keeps a double click from spanning an unstable
            // period.
            _lastClickedCell = null;
            return;
        }

        var row = PixToCell(y);
        var col = PixToCell(x);

        if (HandleDoubleClick(row, col))
        {
            return;
        }

        if (clickSourceCell != null)
        {
            var overCell = level.field.GetCell(row, col);
            if (overCell == null)
            {
                return;
            }
            
            // A second tap on an orthogonal neighbour of the selected brick swaps the two bricks.
            // A tap on any other cell moves the selection.
            if (Mathf.Abs(overCell.col - clickSourceCell.col) + Mathf.Abs(overCell.row - clickSourceCell.row) == 1)
            {
                if (row != clickSourceCell.row || col != clickSourceCell.col)
                {
                    TryMakeSwap(clickSourceCell, row, col);
                }

                ClearBrickHighlight();
            }
            else
            {
                if (!_hasBeenSwaped)
                {
                    clickSourceCell = level.field.GetCell(row, col);
                    // A cell can be selected only if it is enabled, holds a brick, and both the
                    // brick and the cell allow swaps; otherwise the highlight is cleared.
                    if (clickSourceCell != null && 
                        clickSourceCell.isEnabled &&
                        clickSourceCell.fixedBrick != null &&
                        clickSourceCell.fixedBrick.AllowsSwap &&
                        clickSourceCell.AllowsSwap)
                    {
                       _brickHighlighter.Highlight(clickSourceCell);
                    }
                    else
                    {
                        ClearBrickHighlight();
                    }
                }
            }
        }
        else
        {
            if (!_hasBeenSwaped)
            {
                clickSourceCell = level.field.GetCell(row, col);
                if (clickSourceCell != null && 
                    clickSourceCell.isEnabled &&
                    clickSourceCell.fixedBrick != null &&
                    clickSourceCell.fixedBrick.AllowsSwap &&
                    clickSourceCell.AllowsSwap)
                {
                    _brickHighlighter.Highlight(clickSourceCell);
                }
                else
                {
                    ClearBrickHighlight();
                }
            }
            
        }

        _hasBeenSwaped = false;
    }

    private void HandleDebugTimeScale()
    {
    }

    private bool TryMakeDebugTransform(CellData cell)
    {
        // Debug builds only. Each held key consumes the press by returning true, even when the
        // brick's state does not support the change.
        if (!Debug.isDebugBuild)
        {
            return false;
        }

        if (Input.GetKey(KeyCode.LeftControl))
        {
            var simpleState = cell.fixedBrick.State as SimpleBrickState;
            if (simpleState != null)
            {
                simpleState.TransformToColorBomb();
            }
            return true;
        }
        
        if (Input.GetKey(KeyCode.LeftAlt))
        {
            var simpleState = cell.fixedBrick.State as SimpleBrickState;
            if (simpleState != null)
            {
                simpleState.TransformToBomb();
            }
            return true;
        }

        if (Input.GetKey(KeyCode.I))
	    {
		    var brick = cell.fixedBrick;
		    if (brick != null && brick.isColored)
		    {
		    	var srcColor = brick.color;
		    
		    	var map = ColorLibrary.Instance.itemsDict;

		    	var isFound = false;
		    	ColorLibItem nextColor = null;
		    	
		    	// Cycles to the entry after the brick's colour in the dictionary's enumeration
		    	// order. When the colour is the last entry or is not found, it wraps to the first
		    	// entry; for example, A, B, C with C gives A.
		    	foreach (var keyValuePair in map)
		    	{
		    		if (keyValuePair.Value == srcColor)
		    		{
		    			isFound = true;
		    		}
		    		else if (isFound)
		    		{
		    			nextColor = keyValuePair.Value as ColorLibItem;
		    			break;
		    		}
		    	}

		    	if (nextColor == null)
		    	{
		    		foreach (var keyValuePair in map)
		    		{
		    			nextColor = keyValuePair.Value as ColorLibItem;
		    			break;
		    		}
		    	}

				brick.ChangeColor(nextColor);
		    }
		    
            return true;
	    }

        if (Input.GetKey(KeyCode.LeftShift))
        {
            var simpleState = cell.fixedBrick.State as SimpleBrickState;
            if (simpleState != null)
            {
                simpleState.TransformToHorLine();
            }
            else
            {
                var lineState = cell.fixedBrick.State as LineBrickState;
                if (lineState != null)
                {
                    // An existing line brick is reoriented instead, and its listener is told so
                    // the view redraws it as a line.
                    lineState.isVertical = false;
                    if (lineState.listener != null)
                    {
                        lineState.listener.OnBrickStateTransformedToLine();
                    }
                }
            }

            return true;
        }

        if (Input.GetKey(KeyCode.RightShift))
        {
            var simpleState = cell.fixedBrick.State as SimpleBrickState;
            if (simpleState != null)
            {
                simpleState.TransformToVerLine();
            }
            else
            {
                var lineState = cell.fixedBrick.State as LineBrickState;
                if (lineState != null)
                {
                    lineState.isVertical = true;
                    if (lineState.listener != null)
                    {
                        lineState.listener.OnBrickStateTransformedToLine();
                    }
                }
            }
            return true;
        }

        if (Input.GetKey(KeyCode.RightControl))
        {
            // The shuffle runs only on a settled field, but the press is consumed either way.
            if (level.field.IsStable && level.timeLineManager.IsStable)
            {
                level.field.effectsManager.Shuffle();
            }
            return true;
        }

        if (Input.GetKey(KeyCode.H))
        {
            cell.TakeHit(HitType.Disco);
            return true;
        }

        return false;
    }
}
