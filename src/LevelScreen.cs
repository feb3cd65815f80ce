/*
 * Runs the in-level UI. Awake builds a fresh LevelData, binds the FieldView and hit area, wires
 * the menu and settings buttons, and starts the round through LevelRoundFlow. The round flow's
 * events then move the screen through its phases: ShowUI when the start window appears,
 * OnPlayStarted enabling settings, StartShowSoftFlights once conditions complete, HideUI when play
 * ends, and Clear to tear down. Each of these handlers unsubscribes itself when it fires, so
 * StartLevel subscribes them again on every run. While flight animations are pending, the soft and
 * hard panels show the player's fake counts, and each special-brick flight adds one to the fake
 * soft count when it lands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LevelScreen : SingletonBehavior<LevelScreen>
{
    /// <summary>
    /// Raised at the end of StartLevel, only when replay is true and after the round flow has been
    /// restarted.
    /// </summary>
    public event Action OnLevelReplay;

    /// <summary>
    /// Set together with IsBoostsAnimDone in ShowUI and reset to false by StartLevel.
    /// </summary>
    public bool IsStartAnimDone { get; private set; }
    public bool IsBoostsAnimDone { get; private set; }
    /// <summary>
    /// Becomes true in OnStartWindowClose, after the panels have moved to the windows canvas and
    /// the last opened window has closed or none was open.
    /// </summary>
    public bool IsStartWindowClosed { get; private set; }

    /// <summary>
    /// Static, so it outlives this screen; StartLevel looks up the level item with it, and
    /// OnDestroy resets it to 0.
    /// </summary>
    public static int levelId = 0;

    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private Button _menuBtn;
    [SerializeField]
    private Text _levelIDTF;
    [SerializeField]
    private BoostAlertPanel _boostAlertPanel;
    [SerializeField]
    private BackCanvas _backCanvas;

    [SerializeField]
    private LevelProgressPanel _levelProgressPanel;
    public LevelProgressPanel LevelProgressPanel => _levelProgressPanel;

    [SerializeField]
    private BaseButton settingsBtn;

    [SerializeField]
    private HardPanel hardPanel;

    [SerializeField]
    private SoftPanel _softPanel;

    [SerializeField]
    private GameObject _brickSoftAnimPrefab;
    /// <summary>
    /// Holds pending special-brick flights in launch order; HasActiveSoftFlightAnimations counts
    /// them and OnBrickSoftAnimDone removes the oldest one per finished flight.
    /// </summary>
    private Queue<SoftFlightAnimation> _brickSoftAnims = new Queue<SoftFlightAnimation>();

    private const float PROGRESS_PANEL_VISIBLE_X = -162f;
    private const float PROGRESS_PANEL_HIDDEN_X = 170f;

    /// <summary>
    /// Static, so its handlers are shared by every screen instance; ShowBoostAlert and
    /// ProcessBoostItemClick both raise it.
    /// </summary>
    public static event Action<BoostLibItem> OnBoostReadyToUse;

    //turn-based level
    protected LevelData _level;
    //level view
    protected FieldView _fieldView;

    private FieldViewHitArea _fieldViewHitArea;
    private Action<BoostLibItem> _onBoostUsedCallback;

    /// <summary>
    /// Static list handed to LevelData.SetStartBoost on every StartLevel; it may still be null.
    /// </summary>
    public static List<BoostLibItem> startBoosts = null;

    public event Action OnStartAnimDone;
    public event Action OnBoostsAnimDone;
    public event Action OnStartWindowCloseDone;

    protected virtual void Awake()
    {
        Init();
    }

    public override void OnDestroy()
    {
        LevelScreen.levelId = 0;
        _level = null;
    }

    protected virtual void OnEnable()
    {
        OnBoostReadyToUse += ShowHiderOnBoostActivated;
        BoostLogic.OnBoostApplied += OnBoostApplied;

        // When the start window closes, the panels are reparented back onto this screen's own
        // canvas.
        OnStartWindowCloseDone += MovePanelsToScreenCanvas;
    }
    protected virtual void OnDisable()
    {
        OnBoostReadyToUse -= ShowHiderOnBoostActivated;
        BoostLogic.OnBoostApplied -= OnBoostApplied;
    }

    public virtual void Init()
    {
        // Debug label, made visible only in debug builds by ShowUI.
        _levelIDTF.text = "#LVL id: " + LevelScreen.levelId;

        // A new LevelData is made on every Init; the field view, progress panel and condition
        // subscription all bind to this instance.
        _level = new LevelData();
        _level.Init();


        //General
        _fieldView = FindObjectOfType<FieldView>();
        _fieldView.Init(_level.field);

        _fieldViewHitArea = FindObjectOfType<FieldViewHitArea>();

        if (_menuBtn != null)
        {
            _menuBtn.onClick.AddListener(() =>
            {
                LevelRoundFlow.Instance.TryExitLevel();
            });
        }

        // Listeners are cleared first so that running Init again leaves a single handler; the
        // button stays disabled until OnPlayStarted.
        settingsBtn.RemoveAllListeners();
        settingsBtn.AddListener(() => {
            WindowsManager.Instance.ShowLevelSettingstWindow(null);
        });
        settingsBtn.Interactable = false;

        // Runs before the hard and progress panels are initialised and before the soft and hard
        // change handlers are attached.
        StartLevel(false);

        hardPanel.Init();
        _levelProgressPanel.Init(_level);

        // показываем "фейковое" значение если уже есть активная анимация
        int currentSoft = Main.Instance.player.FakeSoftCount >= 0 ? Main.Instance.player.FakeSoftCount : Main.Instance.player.Soft;
        // Passes false here, while OnSoftChanged passes true only when no fake count is active.
        _softPanel.CommitCurrentSoft(currentSoft, false);
        _softPanel.ForceHide();

        // то же, только для хардов
        int currentHard = Main.Instance.player.FakeHardCount >= 0 ? Main.Instance.player.FakeHardCount : Main.Instance.player.Hard;
        hardPanel.SetHard(currentHard);

        // Both handlers are removed again in Clear.
        Main.Instance.player.onChangeSoft += OnSoftChanged;
        Main.Instance.player.onChangeHard += OnHardChanged;
        _level.conditionManager.onMainConditionsComplete += OnMainConditionsComplete;
    }

    /// <summary>
    /// Resets the three phase flags, sets the back canvas and field tint from the level item's
    /// RestrictionCount and applies the start boosts. The round-flow handlers are attached before
    /// Start, so events raised during Start already reach this screen.
    /// </summary>
    public virtual void StartLevel(bool replay)
    {
        IsStartAnimDone = false;
        IsBoostsAnimDone = false;
        IsStartWindowClosed = false;

        var item = LevelLibrary.Instance.GetItem(levelId);
        _backCanvas.Init(item.RestrictionCount);
        _fieldView.InitFieldTint(item.RestrictionCount);
        
        _level.SetStartBoost(LevelScreen.startBoosts);

        LevelRoundFlow.Instance.Init();
        LevelRoundFlow.Instance.OnPlayStarted += OnPlayStarted;
        LevelRoundFlow.Instance.OnStartWindowShown += ShowUI;
        LevelRoundFlow.Instance.OnConditionsCompleted += StartShowSoftFlights;
        LevelRoundFlow.Instance.OnPlayDone += HideUI;
        LevelRoundFlow.Instance.OnClear += Clear;
        LevelRoundFlow.Instance.Start(item, false, false);

        if (replay) OnLevelReplay?.Invoke();
    }

    private void OnPlayStarted()
    {
        LevelRoundFlow.Instance.OnPlayStarted -= OnPlayStarted;
        settingsBtn.Interactable = true;
    }

    private void StartShowSoftFlights()
    {
        LevelRoundFlow.Instance.OnConditionsCompleted -= StartShowSoftFlights;
        _softPanel.Show();
        // The turns left when conditions complete go to the progress panel, which launches flights
        // toward the soft panel's star.
        var narrowTurnsLeft = LevelRoundFlow.Instance.LevelData.LeftTurnCount;

        // create soft animations
        _levelProgressPanel.ShowSoftFlight(narrowTurnsLeft, _softPanel.GetStarTransform());
        // From here on, each blown brick may launch an extra flight; Clear removes this handler.
        _fieldView.BrickBlowEvent += TryShowBrickBlowSoftFlight;
    }

    /// <summary>
    /// True while progress-panel flights or special-brick flights are still running.
    /// </summary>
    public bool HasActiveSoftFlightAnimations()
    {
        return _levelProgressPanel.HasActiveSoftFlightAnimations() || _brickSoftAnims.Count > 0;
    }

    private void OnSoftChanged(int value)
    {
        // show fake value if has active animations
        int fakeSoftCount = Main.Instance.player.FakeSoftCount;
        // Example: Soft becomes 120 while FakeSoftCount is 100 during flights, so 100 is shown
        // with false; once FakeSoftCount is negative, 120 is shown with true.
        if (fakeSoftCount >= 0) value = fakeSoftCount;

        if (_softPanel != null)
        {
            _softPanel.CommitCurrentSoft(value, fakeSoftCount < 0);
        }
    }

    private void OnHardChanged(int value)
    {
        // show fake value if has active animations
        int fakeHardCount = Main.Instance.player.FakeHardCount;
        if (fakeHardCount >= 0) value = fakeHardCount;

        if (hardPanel != null)
        {
            hardPanel.SetHard(value);
        }
    }

    private void TryShowBrickBlowSoftFlight(BrickData brick)
    {
        // Only line, bomb and color-bomb states launch a flight; blowing any other brick does
        // nothing here.
        if (!(brick.State is LineBrickState || brick.State is BombBrickState || brick.State is ColorBombBrickState))
        {
            return;
        }

        ShowBrickSoftAnim(brick);
    }

    private void ShowBrickSoftAnim(BrickData brick)
    {
        var brickSoftAnimInst = Instantiate(_brickSoftAnimPrefab, canvas.transform); // to have arcs la candies
        var brickSoftAnim = brickSoftAnimInst.GetComponent<SoftFlightAnimation>();
        // Without a SoftFlightAnimation component the instance is destroyed and nothing is
        // enqueued, so the pending count stays correct.
        if (brickSoftAnim == null)
        {
            Destroy(brickSoftAnimInst);
            Debug.LogWarning("Failed to create softFlightAnimation for special brick");
            return;
        }

        // «рандомизируем» конечную позицию
        var endPos = new Vector3(Random.Range(-400, 400), Random.Range(-200, 200), 0);

        // Enqueued before the flight starts, so OnBrickSoftAnimDone always finds an entry to
        // dequeue.
        _brickSoftAnims.Enqueue(brickSoftAnim);
        brickSoftAnim.OnFlyDone += OnBrickSoftAnimDone;
        brickSoftAnim.Init();
        brickSoftAnim.StartAnimation(
            _fieldView.GetCellView(brick.FixedCell).frontLayer,
            _softPanel.GetStarTransform(),
            endPos,
            0.8f,
            0.7f,
            0f);
    }

    private void OnBrickSoftAnimDone()
    {
        // Dequeues the oldest flight, not necessarily the one that raised the event, and unhooks
        // it.
        var anim = _brickSoftAnims.Dequeue();
        anim.OnFlyDone -= OnBrickSoftAnimDone;

        // увеличиваем фейковый софт для этой тур
        Main.Instance.player.SetFakeSoftCount(Main.Instance.player.FakeSoftCount + 1);
    }

    private void ShowUI()
    {
        LevelRoundFlow.Instance.OnStartWindowShown -= ShowUI;
        _levelProgressPanel.Show();
        settingsBtn.Show();

        // The panels move onto the windows canvas beside the start window; when that window
        // closes, OnStartWindowCloseDone moves them back.
        MovePanelsToWindowCanvas();

        if (Debug.isDebugBuild)
        {
            _menuBtn.gameObject.SetActive(true);
            _levelIDTF.gameObject.SetActive(true);
        }

        IsStartAnimDone = true;
        IsBoostsAnimDone = true;

        if (OnStartAnimDone != null)
        {
            OnStartAnimDone();
        }

        if (OnBoostsAnimDone != null)
        {
            OnBoostsAnimDone();
        }

        // The boost confirmation panel is initialised here and starts hidden until ShowBoostAlert.
        boostConfirm.Init();
        boostConfirm.Hide();
    }

    public void ShowBoostAlert(BoostLibItem boost, Action<bool> callback)
    {
        hardPanel.Show();
        // The callback is wrapped so that both panels hide before the result reaches the caller.
        boostConfirm.Load(success => {
            HideBoostAlert();
            callback(success);
        }, boost);
        boostConfirm.Show();

        if (OnBoostReadyToUse != null)
        {
            OnBoostReadyToUse(boost);
        }
    }

    public void HideBoostAlert()
    {
        hardPanel.Hide();
        boostConfirm.Hide();
    }

    private void OnMainConditionsComplete()
    {
        // Catches a destroyed Unity object whose C# reference is still subscribed.
        if (this == null)
        {
            return;
        }
        if (_level == null)
        {
            return;
        }
        _level.conditionManager.onMainConditionsComplete -= OnMainConditionsComplete;
    }

    /// <summary>
    /// Loads the field view, then fits the hit-area collider to the field's cell bounds.
    /// </summary>
    public void LoadViews(LevelData level)
    {
        _fieldView.Load();

        UpdateHitArea();
    }

    private void UpdateHitArea()
    {
        if(_fieldViewHitArea != null)
        {
            // Uses the same 1.1 × fieldScale cell spacing as LevelUtility.
            float cellSize = 1.1f * BaseFieldView.fieldScale;

            int rowCount = _level.field.MaxCellRow - _level.field.MinCellRow + 1;
            int colCount = _level.field.MaxCellCol - _level.field.MinCellCol + 1;

            float width = colCount * cellSize;
            float height = rowCount * cellSize;

            // Cell centres sit at index × cellSize, and edges lie half a cell out. Example with
            // fieldScale 1 and rows 0..7: height 8.8, so offsetY = -((0 - 0.5) × 1.1 + 4.4) =
            // -3.85, the midpoint between edges +0.55 and -8.25.
            float offsetX = (_level.field.MinCellCol - 0.5f) * cellSize + width / 2f;
            float offsetY = -((_level.field.MinCellRow - 0.5f) * cellSize + height / 2f);

            _fieldViewHitArea.transform.localPosition = new Vector3(offsetX, offsetY);

            BoxCollider2D b = _fieldViewHitArea.GetComponent<BoxCollider2D>();
            // A zero offset keeps the box centred on the transform placed above.
            b.offset = new Vector2(0, 0);
            b.size = new Vector2(width, height);
        }
    }

    /// <summary>
    /// First forwards the boost to the callback set through OnBoostUsedCallback, then raises the
    /// static event.
    /// </summary>
    public void ProcessBoostItemClick(BoostLibItem boost)
    {
        if (_onBoostUsedCallback != null)
        {
            _onBoostUsedCallback(boost);
        }

        if (OnBoostReadyToUse != null)
        {
            OnBoostReadyToUse(boost);
        }
    }

    /// <summary>
    /// Write-only; setting it replaces any earlier callback.
    /// </summary>
    public Action<BoostLibItem> OnBoostUsedCallback
    {
        set
        {
            _onBoostUsedCallback = value;
        }
    }

    public FieldViewHitArea GetFieldHitArea()
    {
        return _fieldViewHitArea;
    }

    public FieldView GetFieldView()
    {
        return _fieldView;
    }

    public LevelData Level
    {
        get { return _level; }
        set { _level = value; }
    }

    public BoostAlertPanel boostConfirm
    {
        get { return _boostAlertPanel; }
    }

    private void HideUI()
    {
        LevelRoundFlow.Instance.OnPlayDone -= HideUI;
        settingsBtn.Hide();
        hardPanel.Hide();
        _softPanel.Hide();
        _levelProgressPanel.Hide();

        // Moving to the windows canvas here also hooks the close of whatever window is now on top.
        MovePanelsToWindowCanvas();

        if (Debug.isDebugBuild)
        {
            _menuBtn.gameObject.SetActive(false);
            _levelIDTF.gameObject.SetActive(false);
        }
    }

    private void MovePanelsToScreenCanvas()
    {
        if(canvas != null)
        {
            // Passing false keeps each panel's local layout values rather than its world position.
            _levelProgressPanel.transform.SetParent(canvas.transform, false);
            hardPanel.transform.SetParent(canvas.transform, false);
            _softPanel.transform.SetParent(canvas.transform, false);
            settingsBtn.transform.SetParent(canvas.transform, false);
        }
    }

    private void MovePanelsToWindowCanvas()
    {
        // This local variable shadows the field and refers to the windows canvas.
        Canvas canvas = WindowsManager.Instance.GetWindowsCanvas();
        if(canvas != null)
        {
            _levelProgressPanel.transform.SetParent(canvas.transform, false);
            hardPanel.transform.SetParent(canvas.transform, false);
            _softPanel.transform.SetParent(canvas.transform, false);
            settingsBtn.transform.SetParent(canvas.transform, false);

            BaseWindow window = WindowsManager.Instance.GetLasOpened();
            // If a window is open, the flags wait for it to close; otherwise they are set straight
            // away.
            if (window != null)
            {
                window.OnCloseDone += OnStartWindowClose;
            }
            else
            {
                OnStartWindowClose();
            }
        }
    }

    private void OnStartWindowClose()
    {
        WindowsManager.Instance.OnAllWindowsClose -= OnStartWindowClose;

        IsStartWindowClosed = true;

        if(OnStartWindowCloseDone != null)
        {
            OnStartWindowCloseDone();
        }
    }

    /// <summary>
    /// Unhooks the round-flow, player and field handlers, stops and destroys pending brick flights,
    /// then clears the panels, field view and back canvas.
    /// </summary>
    public virtual void Clear()
    {
        LevelRoundFlow.Instance.OnClear -= Clear;

        LevelRoundFlow.Instance.OnConditionsCompleted -= StartShowSoftFlights;
        Main.Instance.player.onChangeSoft -= OnSoftChanged;
        Main.Instance.player.onChangeHard -= OnHardChanged;
        _fieldView.BrickBlowEvent -= TryShowBrickBlowSoftFlight;
        foreach (var flight in _brickSoftAnims)
        {
            // Destroyed flights never raise OnFlyDone, so the queue is emptied by hand afterwards.
            flight.StopAnimation(false);
            Destroy(flight.gameObject);
        }
        _brickSoftAnims.Clear();

        _levelProgressPanel.Clear();

        _fieldView.Clear();

        _backCanvas.Clear();
    }

    public void OnRewind()
    {
    }

    private void ShowHiderOnBoostActivated(BoostLibItem boost)
    {
    }

    private void OnBoostApplied(BoostLibItem b)
    {

    }

    public HardPanel GetHardPanel()
    {
        return hardPanel;
    }
}
