/*
 * Drives tutorial steps on a level screen. The constructor loads the tutorial prefabs from
 * Resources once; later calls clone them onto the level or tutorial canvas as pointers, bubbles,
 * tooltips and swap arrows. Other calls ask the shared Hider to mask all but a UI element or a
 * cell range, and build endless DOTween pulses on cell elements and bricks. Cell rows and columns
 * become screen corners through LevelUtility. The wait methods register one-shot handlers for
 * mouse-up, swaps, turn ends, boosts, button clicks and any click; Clear unhooks those still
 * pending and closes the Hider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class TutorialUtility {

    /// <summary>
    /// Canvas passed to the constructor; parent for arrows, bubbles and characters, and its
    /// scaleFactor and sizeDelta convert screen rects to canvas units in
    /// CreateCanvasRectBetweenTwoCells.
    /// </summary>
    private readonly Canvas _levelCanvas;
    /// <summary>
    /// Stays null when no active object named TutorialCanvas exists at construction time; the cell
    /// pointer, tooltip and scene pointer methods parent to it.
    /// </summary>
    private readonly Canvas _tutorialCanvas;
    
    /// <summary>
    /// Prefab templates loaded once in the constructor and cloned with Object.Instantiate by the
    /// spawning methods below.
    /// </summary>
    private readonly UiPointerController _uiArrowPrefab;
    private readonly UiPointerController _uiSwipePrefab;
    private readonly ScenePointerController _sceneArrowPrefab;
    private readonly TutorialTapController _tapControllerPrefab;
    private readonly GameObject _swapArrows;
    private readonly GameObject _arrowTooltip;
    private readonly GreenCurvedArrow _greenCurvedArrow;
    private readonly TutorialBubble _bubble;
    private readonly Image _character;
    private readonly HighlightArrow _highlightArrow;
    
    
    /// <summary>
    /// Pending one-shot handlers are kept in fields so each lambda can unsubscribe itself and so
    /// Clear can remove any that never fired.
    /// </summary>
    private System.Action<BoostLibItem> _waitForBoostReadyToUse;
    /// <summary>
    /// Handle of the WaitForAnyClick coroutine running on MainBehavior, kept so Clear can stop it.
    /// </summary>
    private Coroutine _waitForClickCoroutine;
    private System.Action _waitForSwapAction;
    private System.Action _waitForTurnEndAction;
    private UnityAction _waitForButtonClickAction;
    private FieldViewHitArea.MouseUpDelegate _mouseUpAction;
    private FieldViewHitArea.MouseUpDelegate _mouseUpOnCellAction;
    /// <summary>
    /// Static, so one value is shared by every instance; the three methods below set it to a fresh
    /// empty list, to null, or to the caller's list, which is stored by reference so later edits to
    /// that list show through.
    /// </summary>
    public static List<Cell> allowedOnlyInteraction;
    
    /// <summary>
    /// Every prefab is resolved by its Resources path here, so the tutorial canvas must already be
    /// in the scene when an instance is created.
    /// </summary>
    public TutorialUtility(Canvas canvas) {
        _levelCanvas = canvas;
        
        // GameObject.Find only sees active objects, so an inactive canvas leaves the field null.
        var tutorialCanvasObject = GameObject.Find("TutorialCanvas");
        if (tutorialCanvasObject != null) _tutorialCanvas = tutorialCanvasObject.GetComponent<Canvas>();
        
        _uiArrowPrefab = Resources.Load<UiPointerController>("Tutorial ui pointer");
        _uiSwipePrefab = Resources.Load<UiPointerController>("TutorialSwipePointer");
        _sceneArrowPrefab = Resources.Load<ScenePointerController>("Tutorial scene pointer");
        _tapControllerPrefab = Resources.Load<TutorialTapController>("TutorialTapPanel");
        _swapArrows = Resources.Load<GameObject>("TutorialSwapArrows");
        _arrowTooltip = Resources.Load<GameObject>("HelpTextBg");
        _greenCurvedArrow = Resources.Load<GreenCurvedArrow>("GreenCurvedArrow");
        _bubble = Resources.Load<TutorialBubble>("TutorBubble");
        _character = Resources.Load<Image>("TutorChar");
        _highlightArrow = Resources.Load<HighlightArrow>("HighlightArrow");
    }

    public static void RestrictAllCellsInteraction()
    {
        allowedOnlyInteraction = new List<Cell>();
    }

    public static void AllowAllCellsInteraction()
    {
        allowedOnlyInteraction = null;
    }

    public static void AllowCellsOnlyInteraction(List<Cell> cells)
    {
        allowedOnlyInteraction = cells;
    }
    
    /// <summary>
    /// An inactive or missing object yields null from GameObject.Find, and the overload below then
    /// logs and returns without highlighting.
    /// </summary>
    public void HighlightUiElement(string name, Vector2 multiplier, Hider.MaskType maskType = Hider.MaskType.RoundedRectangle) {
        GameObject target = GameObject.Find(name);
        HighlightUiElement(target, multiplier, maskType);
    }
    
    /// <summary>
    /// The Hider call is chosen by maskType and gets the multiplier unchanged; a maskType outside
    /// the three handled cases highlights nothing.
    /// </summary>
    public void HighlightUiElement(GameObject target, Vector2 multiplier, Hider.MaskType maskType = Hider.MaskType.RoundedRectangle) {
        if (target == null) {
            Debug.Log("There is no target!");
            return;
        }
        
        RectTransform rect = target.GetComponent<RectTransform>();
        switch (maskType) {
            case Hider.MaskType.RoundedRectangle:
                Hider.Instance.HighlightRoundedRectangle(rect, multiplier);
                break;
            case Hider.MaskType.Rectangle:
                Hider.Instance.HighlightRectangle(rect, multiplier);
                break;
            case Hider.MaskType.Circle:
                Hider.Instance.HighlightCircle(rect, multiplier);
                break;
        }
    }

    /// <summary>
    /// Later siblings draw on top in Unity UI, so reparenting to the level canvas and moving to the
    /// last sibling puts the object above the canvas's other children.
    /// </summary>
    public void PlaceOnTopLayer(Transform targetTransform, bool keepWorldPosition = false, Canvas targetCanvas = null) {
        targetTransform.SetParent(_levelCanvas.transform, keepWorldPosition);
        targetTransform.SetAsLastSibling();
    }

    public void ShowHider(Canvas targetCanvas = null) {
        Hider.Instance.ShowHider(targetCanvas);
    }

    /// <summary>
    /// The cut-out runs from the upper-left corner of the first cell to the lower-right corner of
    /// the second, with a unit multiplier.
    /// </summary>
    public void HighlightLineCells(Cell upperLeft, Cell lowerRight) {
        RectMaskData rectMaskData = CreateCanvasRectBetweenTwoCells(upperLeft.row, upperLeft.col, lowerRight.row, lowerRight.col);
        Hider.Instance.HighlightRectangle(rectMaskData, new Vector2(1, 1));
    }

    /// <summary>
    /// Passing the same cell as both corners gives a rectangle covering exactly that cell.
    /// </summary>
    public void HighlightCell(int row, int col) {
        RectMaskData rectMaskData = CreateCanvasRectBetweenTwoCells(row, col, row, col);
        Hider.Instance.HighlightRectangle(rectMaskData, new Vector2(1, 1));
    }
    
    public WorldMaskData CreateCanvasRectForUiElement(string name) {
        GameObject target = GameObject.Find(name);
        return CreateCanvasRectForUiElement(target);
    }
    
    /// <summary>
    /// sizeDelta equals the real size only when the rect's anchors meet at one point; the position
    /// is the world position of the rect's pivot.
    /// </summary>
    public WorldMaskData CreateCanvasRectForUiElement(GameObject target) {
        RectTransform rect = target.GetComponent<RectTransform>();
        WorldMaskData cutRectData = new WorldMaskData {
            size = rect.sizeDelta,
            worldPosition = rect.position
        };
        return cutRectData;
    }

    /// <summary>
    /// The arrow is placed from the target's world position plus offset; it is not tracked here, so
    /// Clear leaves it alone and the caller keeps the returned instance.
    /// </summary>
    public GreenCurvedArrow PointGreenCurvedArrowAt(RectTransform target, Vector2 offset, string direction = "toRightTop",
                                                    float rotationOffset = 0) {
        var arrow = Object.Instantiate(_greenCurvedArrow, _levelCanvas.transform);
        
        arrow.Setup(target.position, offset, direction, rotationOffset);
        return arrow;
    }

    /// <summary>
    /// Same placement as the green arrow but from the highlight prefab and with no rotation offset;
    /// the caller owns the returned instance.
    /// </summary>
    public HighlightArrow HiglightWithArrow(RectTransform target, Vector2 offset, string direction = "toRightTop") {
        var arrow = Object.Instantiate(_highlightArrow, _levelCanvas.transform);
        
        arrow.Setup(target.position, offset, direction, 0f);
        return arrow;
    }

    /// <summary>
    /// Bubble is parented to the level canvas and positioned from the target's world position, the
    /// offset and the direction name.
    /// </summary>
    public TutorialBubble CreateBubbleAt(RectTransform target, Vector2 offset, string direction = "LeftTop") {
        var bubble = Object.Instantiate(_bubble, _levelCanvas.transform);
        
        bubble.Setup(target.position, offset, direction);
        return bubble;
    }

    /// <summary>
    /// With isLeftDirection both anchors move to Vector2.right, the parent's bottom-right corner,
    /// and an x scale of -1 mirrors the image horizontally.
    /// </summary>
    public Image CreateCharacter(bool isLeftDirection = false) {
        var character = Object.Instantiate(_character, _levelCanvas.transform);
        if (isLeftDirection) {
            RectTransform rectTransform = character.GetComponent<RectTransform>();
            rectTransform.anchorMin = Vector2.right;
            rectTransform.anchorMax = Vector2.right;
            rectTransform.localScale = new Vector2(-1, 1);
        }

        return character;
    }

    /// <summary>
    /// Resolves the target by name, so an inactive or missing object leads to a logged message and
    /// a null return.
    /// </summary>
    public UiPointerController PointArrowToUiElement(string name, ObjectSide side, ObjectFlipMode flipMode = ObjectFlipMode.Right, ObjectPositionMode posMode = ObjectPositionMode.Close) {
        GameObject target = GameObject.Find(name);
        var arrow = PointArrowToUiElement(target, side, flipMode, posMode);
        
        return arrow;
    }
    
    /// <summary>
    /// The arrow is created without a parent; Setup receives the level canvas and the target's
    /// RectTransform to place itself.
    /// </summary>
    public UiPointerController PointArrowToUiElement(GameObject target, ObjectSide side, ObjectFlipMode flipMode = ObjectFlipMode.Right, ObjectPositionMode posMode = ObjectPositionMode.Close) {
        if (target == null) {
            Debug.Log("There is no target!");
            return null;
        }

        var arrow = Object.Instantiate(_uiArrowPrefab);
        arrow.Setup(_levelCanvas, target.GetComponent<RectTransform>(), side, flipMode, posMode);
        return arrow;
    }

    /// <summary>
    /// Same as PointArrowToUiElement but cloned from the swipe prefab.
    /// </summary>
    public UiPointerController PointSwipeToUiElement(GameObject target, ObjectSide side, ObjectFlipMode flipMode = ObjectFlipMode.Right, ObjectPositionMode posMode = ObjectPositionMode.Close) {
        var arrow = Object.Instantiate(_uiSwipePrefab);
        arrow.Setup(_levelCanvas, target.GetComponent<RectTransform>(), side, flipMode, posMode);
        return arrow;
    }

    public ScenePointerController PointArrowToGameobject(string name, ObjectSide side, ObjectFlipMode mode = ObjectFlipMode.Right, ObjectPositionMode posMode = ObjectPositionMode.Close) {
        GameObject target = GameObject.Find(name);
        var arrow = PointArrowToGameobject(target, side, mode, posMode);

        return arrow;
    }
    
    public UiPointerController PointArrowToCell(Cell cell, ObjectSide side, ObjectFlipMode mode = ObjectFlipMode.Right, ObjectPositionMode posMode = ObjectPositionMode.Close) {
        return PointArrowToCell(cell.row, cell.col, side, mode, posMode);
    }

    /// <summary>
    /// Places the arrow at the cell's upper-left screen corner with a square size of one cell in
    /// canvas units, on the tutorial canvas. When a LevelScreen exists the arrow's scale is
    /// multiplied by FieldScaleMultipiller so it matches the field.
    /// </summary>
    public UiPointerController PointArrowToCell(int row, int col, ObjectSide side, ObjectFlipMode mode = ObjectFlipMode.Right, ObjectPositionMode posMode = ObjectPositionMode.Close) {
        var arrow = Object.Instantiate(_uiArrowPrefab);
       
        Vector3 worldPosition = GetCellWorldPosition(row, col);
        LevelUtility levelUtils = new LevelUtility();
        int cellSize = levelUtils.CalculateCellCanvasSize();
        Vector2 size = new Vector2(cellSize, cellSize);

        arrow.Setup(_tutorialCanvas, worldPosition, size, side, mode, posMode);

        if (SingletonBehavior<LevelScreen>.Instance != null)
        {
            arrow.transform.localScale *= BaseFieldView.FieldScaleMultipiller;
        }
        
        return arrow;
    }

    /// <summary>
    /// The tooltip is first put on the cell's upper-left corner, then shifted in anchored space;
    /// for example anchoredPosition (10, 20) with offsets 5 and -15 becomes (15, 5). The text goes
    /// to the first Text found among its children.
    /// </summary>
    public GameObject ApplyArrowTooltip(Cell cell, string text, int horizontalOffset = 0, int verticalOffset = 0) {
        var tooltip = Object.Instantiate(_arrowTooltip, _tutorialCanvas.transform);
        Vector3 worldPosition = GetCellWorldPosition(cell.row, cell.col);

        // Raising the tutorial canvas to the last sibling draws the tooltip above the canvas's
        // siblings.
        _tutorialCanvas.transform.SetAsLastSibling();
        var rect = tooltip.GetComponent<RectTransform>();

        rect.position = worldPosition;

        Vector3 anchoredOffsetPosition = new Vector3(rect.anchoredPosition3D.x + horizontalOffset, rect.anchoredPosition3D.y + verticalOffset, 0f);
        rect.anchoredPosition3D = anchoredOffsetPosition;
        
        tooltip.GetComponentInChildren<Text>().text = text;

        return tooltip;
    }

    /// <summary>
    /// Arrows sit at the midpoint of the two cells' upper-left corners with the first cell's z;
    /// corners at x 100 and 200 give x 150. Vertical orientation rotates them 90 degrees about z,
    /// and the field scale multiplier applies as for cell pointers.
    /// </summary>
    public GameObject SwapArrows(int row1, int col1, int row2, int col2, ObjectOrientation orientation) {
        var arrows = Object.Instantiate(_swapArrows);

        Vector3 worldPosition1 = GetCellWorldPosition(row1, col1);
        Vector3 worldPosition2 = GetCellWorldPosition(row2, col2);

        float x = (worldPosition1.x + worldPosition2.x) * 0.5f;
        float y = (worldPosition1.y + worldPosition2.y) * 0.5f;
        
        arrows.transform.position = new Vector3(x, y, worldPosition1.z);
        
        if (orientation == ObjectOrientation.Vertical) arrows.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
        if (SingletonBehavior<LevelScreen>.Instance != null)
        {
            arrows.transform.localScale *= BaseFieldView.FieldScaleMultipiller;
        }
        
        return arrows.gameObject;
    }

    /// <summary>
    /// Delegates to LevelUtility for the cell's upper-left screen corner; the LevelScreen singleton
    /// is dereferenced, so a LevelScreen must exist.
    /// </summary>
    public Vector3 GetCellWorldPosition(int row, int col) {
        FieldView fieldView = SingletonBehavior<LevelScreen>.Instance.GetFieldView();

        LevelUtility levelUtils = new LevelUtility();
        Vector3 worldPosition = levelUtils.CalculateCellUpperLeftCornerScreenPosition(row, col);

        return worldPosition;
    }

    /// <summary>
    /// The pointer is parented to the tutorial canvas keeping its local transform, the canvas is
    /// moved to the last sibling to draw on top, then the pointer gets the target transform before
    /// Setup.
    /// </summary>
    public ScenePointerController PointArrowToGameobject(GameObject target, ObjectSide side, ObjectFlipMode mode = ObjectFlipMode.Right, ObjectPositionMode posMode = ObjectPositionMode.Close) {
        if (target == null) {
            Debug.Log("There is no target!");
            return null;
        }

        var arrow = Object.Instantiate(_sceneArrowPrefab);
        arrow.transform.SetParent(_tutorialCanvas.transform, false);
        _tutorialCanvas.transform.SetAsLastSibling();
        arrow.SetTarget(target.transform);
        arrow.Setup(target.transform, side, mode, posMode);

        return arrow;
    }
    
    /// <summary>
    /// The handler removes itself from the hit area before calling onDone, so only the first
    /// mouse-up counts; the field lets Clear remove it if no mouse-up happens.
    /// </summary>
    public void WaitForMouseUp(System.Action onDone) {
        _mouseUpAction = (x, y) => {
            SingletonBehavior<LevelScreen>.Instance.GetFieldHitArea().mouseUpDelegate -= _mouseUpAction;
            _mouseUpAction = null;
            if (onDone != null) onDone();
        };
        
        SingletonBehavior<LevelScreen>.Instance.GetFieldHitArea().mouseUpDelegate += _mouseUpAction;
    }
    
    /// <summary>
    /// On the first mouse-up, y becomes the row and x the column through PixToCell; a missing or
    /// disabled cell calls onFail, any other calls onSuccess.
    /// </summary>
    public void WaitForMouseCellUp(System.Action onFail, System.Action onSuccess) {
        _mouseUpOnCellAction = (x, y) => {
            SingletonBehavior<LevelScreen>.Instance.GetFieldHitArea().mouseUpDelegate -= _mouseUpOnCellAction;
            _mouseUpOnCellAction = null;
            
            int row = PixToCell(y);
            int col = PixToCell(x);
            
            CellData cell = SingletonBehavior<LevelScreen>.Instance.Level.field.GetCell(row, col, true);
            if (cell == null || cell.isEnabled == false) {
                if (onFail != null) onFail();
            }
            else {
                if (onSuccess != null) onSuccess();
            }
        };
        
        SingletonBehavior<LevelScreen>.Instance.GetFieldHitArea().mouseUpDelegate += _mouseUpOnCellAction;
    }

    /// <summary>
    /// Cells are 1.1 units apart scaled by fieldScale, and the 0.55 shift makes cell 0 start half a
    /// cell before 0. With fieldScale 1, pix 0.5 gives 1.05 / 1.1, floored to 0, and pix 0.6 gives
    /// 1.15 / 1.1, floored to 1. Any input still negative after the shift returns -1000.
    /// </summary>
    protected int PixToCell(float pix) {
        pix += 0.55f;
        return pix < 0 ? -1000 : Mathf.FloorToInt(pix/(1.1f * BaseFieldView.fieldScale));
    }
    
    /// <summary>
    /// One-shot wait on the static boost event; the boost passed in is ignored and onDone runs
    /// once.
    /// </summary>
    public void WaitOnBoostReadyToUse(System.Action onDone = null) {
        _waitForBoostReadyToUse = boost => {
            LevelScreen.OnBoostReadyToUse -= _waitForBoostReadyToUse;
            _waitForBoostReadyToUse = null;
            Debug.Log("Wait on boost ready to use");
            if(onDone != null) onDone();
        };
        
        LevelScreen.OnBoostReadyToUse += _waitForBoostReadyToUse;
    }

    /// <summary>
    /// The check against the stored action stops onClick from running twice if the listener fires
    /// again before removal takes effect. Clear also nulls the action.
    /// </summary>
    public void WaitForButtonClick(Button button, System.Action onClick) {
        // Declared before assignment so the lambda can refer to itself when removing its listener.
        UnityAction action = null;
        action = () => {
            if (button == null) return;
            button.onClick.RemoveListener(action);
            if (_waitForButtonClickAction != action) return;
            _waitForButtonClickAction = null;
            if (onClick != null) onClick();
        };
        // Storing the newest action supersedes any earlier pending one: if an older listener still
        // fires, it removes itself and returns without calling its onClick.
        _waitForButtonClickAction = action;
        button.onClick.AddListener(action);
    }

    /// <summary>
    /// Removing before adding keeps a single subscription however often this is called; a later
    /// call replaces the stored callback.
    /// </summary>
    public void WaitForSwap(System.Action onDone) {
        _onSwapDone = onDone;
        EndTurnManager.OnSwapMade -= OnSwap;
        EndTurnManager.OnSwapMade += OnSwap;
    }

    private System.Action _onSwapDone;
    private System.Action _onDoneTurnEnd;

    /// <summary>
    /// Unsubscribing first means one swap triggers the callback once per WaitForSwap call.
    /// </summary>
    private void OnSwap()
    {
        EndTurnManager.OnSwapMade -= OnSwap;
        if (_onSwapDone != null) _onSwapDone();
    }

    /// <summary>
    /// Same single-subscription pattern as WaitForSwap, for the turn-end event.
    /// </summary>
    public void WaitForTurnEnd(System.Action onDone) {
        _onDoneTurnEnd = onDone;
        EndTurnManager.OnTurnEnd -= OnTurnEnd;
        EndTurnManager.OnTurnEnd += OnTurnEnd;
    }

    private void OnTurnEnd()
    {
        EndTurnManager.OnTurnEnd -= OnTurnEnd;
        if (_onDoneTurnEnd != null) _onDoneTurnEnd();
    }

    /// <summary>
    /// TutorialUtility is not a MonoBehaviour, so the coroutine runs on the MainBehavior singleton;
    /// the handle is kept for Clear.
    /// </summary>
    public void WaitForAnyClick(System.Action onDone) {
        _waitForClickCoroutine = SingletonBehavior<MainBehavior>.Instance.StartCoroutine(WaitForAnyClickCrtn(onDone));
    }

    /// <summary>
    /// The two end-of-frame waits keep a button release from the frame the wait starts in from
    /// counting; after that the left button's release is checked once per frame.
    /// </summary>
    private IEnumerator WaitForAnyClickCrtn(System.Action onDone) {
        yield return new WaitForEndOfFrame();
            
        yield return new WaitForEndOfFrame();
        
        while (true) {
            yield return null;
            if (Input.GetMouseButtonUp(0)) break;
        }

        Debug.Log("Wait for click");


        if (_waitForClickCoroutine != null ) SingletonBehavior<MainBehavior>.Instance.StopCoroutine(_waitForClickCoroutine);
        _waitForClickCoroutine = null;
        
        // The handle is cleared before onDone runs, so a new WaitForAnyClick started from onDone
        // keeps its own stored handle.
        if (onDone != null) onDone();
    }

    /// <summary>
    /// Only x is copied from the target, so the camera keeps its y and z and moves horizontally;
    /// CameraHelper performs the move and calls onFinish.
    /// </summary>
    public void MoveCameraToLocationObject(GameObject target, System.Action onFinish) {
        var camPos = Camera.main.transform.position;
        camPos.x = target.transform.position.x;

        var helper = new CameraHelper();
        helper.MoveCameraToPosition(Camera.main, camPos, onFinish);
    }

    /// <summary>
    /// Builds the cell's rect in field units and hands it to InputUtility.LockFruitFieldRect.
    /// </summary>
    public void SetInputRectForCell(int row, int col)
    {
        Rect inputRect = CreateInputRectBetweenTwoCells(row, col, row, col);

        InputUtility.LockFruitFieldRect(inputRect);
    }
    
    public void SetInputRectForArea(Cell upperLeftCell, Cell lowerRightCell)
    {
        SetInputRectForArea(upperLeftCell.row, upperLeftCell.col, lowerRightCell.row, lowerRightCell.col);
    }
    /// <summary>
    /// Same as the single-cell version, spanning from the first cell's corner to the second's.
    /// </summary>
    public void SetInputRectForArea(int upperLeftCellRow, int upperLeftCellColumn, int lowerRightCellRow, int lowerRightCellColumn)
    {
        Rect inputRect = CreateInputRectBetweenTwoCells(upperLeftCellRow, upperLeftCellColumn, lowerRightCellRow, lowerRightCellColumn);

        InputUtility.LockFruitFieldRect(inputRect);
    }
    
    public RectMaskData CreateCanvasRectBetweenTwoCells(Cell upperLeftCell, Cell lowerRightCell)
    {
        return CreateCanvasRectBetweenTwoCells(upperLeftCell.row, upperLeftCell.col, lowerRightCell.row, lowerRightCell.col);
    }
    /// <summary>
    /// Turns two cell corners into a canvas-space mask centered rectangle. Example: Screen.height
    /// 1000, scaleFactor 2, canvas height 500, upper-left (100, 800), lower-right (300, 600): width
    /// 200, height 200, top-down y 200; divided by 2 gives (50, 100, 100, 100); center (100, 150);
    /// flipped y 500 - 150 = 350, so rectPosition (100, 350) and size (100, 100).
    /// </summary>
    public RectMaskData CreateCanvasRectBetweenTwoCells(int upperLeftCellRow, int upperLeftCellColumn, int lowerRightCellRow, int lowerRightCellColumn) {
        LevelUtility levelUtils = new LevelUtility();
        Vector3 upperLeftCellWorldPosition = levelUtils.CalculateCellUpperLeftCornerScreenPosition(upperLeftCellRow, upperLeftCellColumn);
        Vector3 lowerRightCellWorldPosition = levelUtils.CalculateCellLowerRightCornerScreenPosition(lowerRightCellRow, lowerRightCellColumn);
        
        float offsetCellsX = lowerRightCellWorldPosition.x - upperLeftCellWorldPosition.x;
        // Distance of the upper edge from the screen top, so the rect's y counts downward until
        // the flip below.
        float offsetCellsY = Screen.height - upperLeftCellWorldPosition.y;

        float maskWidth = offsetCellsX;
        float maskHeight = upperLeftCellWorldPosition.y - lowerRightCellWorldPosition.y;
        
        Rect fieldCutRect = new Rect(upperLeftCellWorldPosition.x, offsetCellsY, maskWidth, maskHeight);

        RectTransform levelRect = _levelCanvas.GetComponent<RectTransform>();
        Vector2 canvasSize = levelRect.sizeDelta;

        fieldCutRect = new Rect(fieldCutRect.x / _levelCanvas.scaleFactor, fieldCutRect.y / _levelCanvas.scaleFactor,
                fieldCutRect.width / _levelCanvas.scaleFactor, fieldCutRect.height / _levelCanvas.scaleFactor);
        
        RectMaskData cutRectData = new RectMaskData();

        Vector2 screenPosition = fieldCutRect.center;

        // Converts the center back to bottom-up canvas coordinates using the canvas height.
        screenPosition.y = canvasSize.y - screenPosition.y;
        
        cutRectData.rectPosition = screenPosition;
        cutRectData.size = fieldCutRect.size;
        return cutRectData;
    }

    /// <summary>
    /// Uses the same 1.1 spacing as PixToCell, with each cell spanning its index times 1.1 plus or
    /// minus 0.55, and row mapped to y. A single cell at row 2, column 3 gives x from 2.75, y from
    /// 1.65, width and height 1.1.
    /// </summary>
    public Rect CreateInputRectBetweenTwoCells(int upperLeftCellRow, int upperLeftCellColumn, int lowerRightCellRow, int lowerRightCellColumn) {
        var upLeftPositionScreen = new Vector2(upperLeftCellColumn * 1.1f - 0.55f, upperLeftCellRow * 1.1f - 0.55f);
        var lowRightPositionScreen = new Vector2(lowerRightCellColumn * 1.1f + 0.55f, lowerRightCellRow * 1.1f + 0.55f);

        float maskWidth = lowRightPositionScreen.x - upLeftPositionScreen.x;
        float maskHeight = lowRightPositionScreen.y - upLeftPositionScreen.y;
        var cutRect = new Rect(upLeftPositionScreen.x, upLeftPositionScreen.y, maskWidth, maskHeight);

        return cutRect;
    }
    
    /// <summary>
    /// Finds the element view of type TypeData in the cell and returns null if the cell, view or
    /// animated transform is missing. It grows to 110 percent over 0.5 s, shrinks back over the
    /// next 0.5 s and loops endlessly, so it runs until the caller kills it, which restores the
    /// captured scale.
    /// </summary>
    public Sequence PulseCellObject<TypeData>(int row, int col) {
        CellData cellData = SingletonBehavior<LevelScreen>.Instance.Level.field.GetCell(row, col, false);
        if (cellData == null) return null;
        
        var cellElementView = SingletonBehavior<LevelScreen>.Instance.GetFieldView().GetCellView(cellData).GetElementView(row, col, typeof(TypeData)) as BaseCellElementView;
        if (cellElementView == null) return null;
        
        Transform tr = cellElementView.GetBaseAnim();
        if (tr == null) return null;
        
        Vector3 defaultScale = tr.localScale;
        Sequence pulseSeq = DOTween.Sequence();
        pulseSeq.Insert(0, tr.DOScale(defaultScale * 1.1f, 0.5f));
        pulseSeq.Insert(0.5f, tr.transform.DOScale(defaultScale, 0.5f));
        pulseSeq.SetLoops(-1);
        pulseSeq.OnKill(() => tr.localScale = defaultScale);
        
        return pulseSeq;
    }

    /// <summary>
    /// Walks the inclusive row and column range, skipping cells with no data or no matching
    /// element, but one element without an animated transform makes the whole call return null.
    /// Yoyo looping plays forward then backward.
    /// </summary>
    public Sequence PulseCellObjects<TypeData>(int upperLeftCellRow, int upperLeftCellCol, int lowerRightCellRow, int lowerRightCellCol, float scale = 1.1f) {
        Sequence pulseSeq = DOTween.Sequence();
        List<Transform> pulsedCells = new List<Transform>();

        Vector3 defaultScale = Vector3.one;
        
        for (var i = upperLeftCellRow; i <= lowerRightCellRow; i++) {
            for (var j = upperLeftCellCol; j <= lowerRightCellCol; j++) {
                CellData cellData = SingletonBehavior<LevelScreen>.Instance.Level.field.GetCell(i, j, false);
                
                if(cellData == null) continue;
                
                var cellElementView = SingletonBehavior<LevelScreen>.Instance.GetFieldView().GetCellView(cellData).GetElementView(i, j, typeof(TypeData)) as BaseCellElementView;
                if(cellElementView == null) continue;
                
                Transform tr = cellElementView.GetBaseAnim();
                if (tr == null) return null;

                // defaultScale is overwritten per element, so on kill every pulsed transform gets
                // the scale of the last one added.
                defaultScale = tr.localScale;
                pulseSeq.Insert(0, tr.DOScale(defaultScale * scale, 0.5f));
                pulseSeq.Insert(0.5f, tr.transform.DOScale(defaultScale, 0.5f));
                pulsedCells.Add(tr);
            }
        }
        
        pulseSeq.SetLoops(-1, LoopType.Yoyo);
        pulseSeq.OnKill(() => {
            foreach (var cell in pulsedCells) {
                cell.localScale = defaultScale;
            }
        });

        return pulseSeq;
    }

    /// <summary>
    /// Pulses the cell's fixed brick layer to 1.2 and back to one every second; the kill handler
    /// checks the transform, since a destroyed Unity object compares equal to null, and resets it
    /// to Vector3.one.
    /// </summary>
    public Sequence PulseBrick(int row, int col) {
        CellData cell = SingletonBehavior<LevelScreen>.Instance.Level.field.GetCell(row, col, false);

        BrickData data = cell.fixedBrick;
        if (data == null) return null;
        
        var brickView = SingletonBehavior<LevelScreen>.Instance.GetFieldView().GetBrickView(data);

        Transform tr = brickView.brickLayer.transform;
        
        Sequence pulseSeq = DOTween.Sequence();
        pulseSeq.Insert(0, brickView.brickLayer.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f));
        pulseSeq.Insert(0.5f, brickView.brickLayer.transform.DOScale(Vector3.one, 0.5f));
        pulseSeq.SetLoops(-1);
        pulseSeq.OnKill(() => {
            if (tr != null) tr.localScale = Vector3.one;
        });

        return pulseSeq;
    }
    
    /// <summary>
    /// Only bricks whose State is a T are pulsed; each tween returns to Vector3.one, while the kill
    /// handler sets all layers to the last layer's captured scale.
    /// </summary>
    public Sequence PulseBricks<T>(int upperLeftCellRow, int upperLeftCellCol, int lowerRightCellRow, int lowerRightCellCol, float scale = 1.2f) where T : IBrickState {
        Sequence pulseSeq = DOTween.Sequence();
        List<Transform> pulsedBricks = new List<Transform>();

        Vector3 defaultScale = Vector3.one;
        
        for (var i = upperLeftCellRow; i <= lowerRightCellRow; i++) {
            for (var j = upperLeftCellCol; j <= lowerRightCellCol; j++) {
                CellData cell = SingletonBehavior<LevelScreen>.Instance.Level.field.GetCell(i, j, false);
                if (cell == null) continue;
                
                BrickData data = cell.fixedBrick;
                
                if (data == null) continue;
                if (!(data.State is T)) continue;
                
                var brickView = SingletonBehavior<LevelScreen>.Instance.GetFieldView().GetBrickView(data);
                Transform layer = brickView.brickLayer.transform;
                defaultScale = layer.localScale;
                pulseSeq.Insert(0, layer.DOScale(new Vector3(scale, scale, scale), 0.5f));
                pulseSeq.Insert(0.5f, layer.DOScale(Vector3.one, 0.5f));
                
                pulsedBricks.Add(layer);
            }
        }
        
        pulseSeq.SetLoops(-1, LoopType.Yoyo);
        pulseSeq.OnKill(() => {
            foreach (var layer in pulsedBricks) {
                layer.localScale = defaultScale;
            }
        });
        return pulseSeq;
    }
    
    /// <summary>
    /// Pulses every fixed brick in the inclusive range regardless of state, with restart loops; on
    /// kill, layers not destroyed go back to Vector3.one.
    /// </summary>
    public Sequence PulseBricks(int upperLeftCellRow, int upperLeftCellCol, int lowerRightCellRow, int lowerRightCellCol) {
        Sequence pulseSeq = DOTween.Sequence();
        List<Transform> pulsedBricks = new List<Transform>();

        for (var i = upperLeftCellRow; i <= lowerRightCellRow; i++) {
            for (var j = upperLeftCellCol; j <= lowerRightCellCol; j++) {
                CellData cell = SingletonBehavior<LevelScreen>.Instance.Level.field.GetCell(i, j, false);
                if (cell == null) continue;
                
                BrickData data = cell.fixedBrick;
                if (data == null) continue;
                var brickView = SingletonBehavior<LevelScreen>.Instance.GetFieldView().GetBrickView(data);
                
                pulseSeq.Insert(0, brickView.brickLayer.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f));
                pulseSeq.Insert(0.5f, brickView.brickLayer.transform.DOScale(Vector3.one, 0.5f));

                pulsedBricks.Add(brickView.brickLayer.transform);
            }
        }
        
        pulseSeq.SetLoops(-1);
        pulseSeq.OnKill(() => {
            foreach (var layer in pulsedBricks) {
                if(layer != null) layer.localScale = Vector3.one;
            }
        });
        return pulseSeq;
    }
    
    /// <summary>
    /// Pulses the element layer of bricks whose Element is a T; as in PulseBricks&lt;T&gt;, tweens
    /// return to Vector3.one and kill restores the last captured scale to all.
    /// </summary>
    public Sequence PulseElementOnBricks<T>(int upperLeftCellRow, int upperLeftCellCol, int lowerRightCellRow,
                                            int lowerRightCellCol, float scale = 1.2f) where T : IBrickElement {
        Sequence pulseSeq = DOTween.Sequence();
        List<Transform> pulsedBricks = new List<Transform>();

        Vector3 defaultScale = Vector3.one;
        
        for (var i = upperLeftCellRow; i <= lowerRightCellRow; i++) {
            for (var j = upperLeftCellCol; j <= lowerRightCellCol; j++) {
                CellData cell = SingletonBehavior<LevelScreen>.Instance.Level.field.GetCell(i, j, false);
                if(cell == null) continue;
                
                BrickData data = cell.fixedBrick;
                
                if (data == null) continue;
                if (!(data.Element is T) || data.Element == null) continue;
                
                var brickView = SingletonBehavior<LevelScreen>.Instance.GetFieldView().GetBrickView(data);
                Transform layer = brickView.brickElementLayer.transform;
                defaultScale = layer.localScale;
                
                pulseSeq.Insert(0, layer.DOScale(new Vector3(scale, scale, scale), 0.5f));
                pulseSeq.Insert(0.5f, layer.DOScale(Vector3.one, 0.5f));

                pulsedBricks.Add(layer);
            }
        }
        
        pulseSeq.SetLoops(-1, LoopType.Yoyo);
        pulseSeq.OnKill(() => {
            foreach (var layer in pulsedBricks) {
                layer.localScale = defaultScale;
            }
        });
        return pulseSeq;
    }

    /// <summary>
    /// Unhooks every pending wait and closes the Hider; removing a handler that is not subscribed
    /// has no effect. Spawned arrows, bubbles and tooltips, running pulses and the static cell list
    /// are left untouched.
    /// </summary>
    public void Clear() {
        Hider.Instance.Close();
        EndTurnManager.OnTurnEnd -= OnTurnEnd;
        EndTurnManager.OnSwapMade -= OnSwap;
        LevelScreen.OnBoostReadyToUse -= _waitForBoostReadyToUse;
        if (_waitForClickCoroutine != null ) SingletonBehavior<MainBehavior>.Instance.StopCoroutine(_waitForClickCoroutine);
        _waitForButtonClickAction = null;
        if (_mouseUpAction != null) SingletonBehavior<LevelScreen>.Instance.GetFieldHitArea().mouseUpDelegate -= _mouseUpAction;
        if (_mouseUpOnCellAction != null) SingletonBehavior<LevelScreen>.Instance.GetFieldHitArea().mouseUpDelegate -= _mouseUpOnCellAction;
        _mouseUpAction = null;
        _mouseUpOnCellAction = null;
    }
}
