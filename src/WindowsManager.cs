/*
 * Loads UI window prefabs from Resources by path and puts them under the canvas tagged
 * "WindowsUI". It tracks open windows in two stacks: one for popups and one for every other kind.
 * A shared counter controls a full-screen translucent curtain. Each non-Panel window adds to the
 * counter, and the curtain is built on the first one and faded out and destroyed when the count
 * drops back to zero. While the curtain is up, the camera's TranslucentImageSource is enabled and
 * the main UI canvas is switched off once the blur tween ends; removing the curtain turns the
 * canvas back on. The Show helpers at the end each wrap Show with a prefab path, the window's Open
 * call and a sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LeTai.Asset.TranslucentImage;
using DG.Tweening;
using UnityEngine.SceneManagement;
using _GarmeRel.Scripts.Player.Instadesign.Battles;
using UI;

public class WindowsManager : MonoBehaviour
{
    
    /// <summary>
    /// Popup windows go on the popup stack and all other kinds go on the window stack. Panel is the
    /// one kind that neither adds to nor releases the curtain count.
    /// </summary>
    public enum WindowType
    {
        FullScreen,
        Window,
        Panel,
        Popup
    }

    /// <summary>
    /// Cloned to make the curtain, so its object must also carry a TranslucentImage. If this is
    /// left unassigned, AddCurtain still counts but no curtain is ever shown.
    /// </summary>
    [SerializeField] private Image _curtainPrefab;

    private Canvas _canvas;
    private Canvas _windowsCanvas;

    private TranslucentImage _curtain;
    /// <summary>
    /// Number of open non-Panel windows holding the curtain. For example, opening a Window and then
    /// a Popup gives 2. Closing the popup leaves 1, so the curtain stays. Closing the window then
    /// reaches 0, and the curtain fades away.
    /// </summary>
    private int _curtainCounter;

    public Action<BaseWindow> OnWindowBeginShow;
    /// <summary>
    /// Raised only from RemoveOpened, when both stacks are empty after a removal. RemoveAllOpened,
    /// DestroyAll and a scene change empty the stacks without raising it.
    /// </summary>
    public event Action OnAllWindowsClose;
    
    /// <summary>
    /// Both lists are stacks in opening order, with the last element on top. Closing and inspecting
    /// always look at the popup stack before the window stack.
    /// </summary>
    private readonly List<BaseWindow> _openedWindows = new List<BaseWindow>();
    private readonly List<BaseWindow> _openedPopups = new List<BaseWindow>();

    private TranslucentImageSource _transulantSource;
    /// <summary>
    /// Blur-size tween started when the curtain appears. It is kept so a later UpdateCanvas can
    /// kill it before its completion hides the main canvas.
    /// </summary>
    private Sequence _curtainShowSequence;

    public bool OpenedWindowsExist
    {
        get { return GetOpenWindowsCount() > 0; }
    }

    public bool OpenedPopupsExist
    {
        get { return GetOpenPopupsCount() > 0; }
    }

    protected static WindowsManager _instance;

    private static readonly object Lock = new object();
    
    /// <summary>
    /// Returns _instance when it is set. Otherwise it searches the loaded scenes for a
    /// WindowsManager on every access, and the result is null if there is none.
    /// </summary>
    public static WindowsManager Instance
    {
        get
        {
            lock (Lock)
            {
                return _instance == null ? (WindowsManager)FindObjectOfType(typeof(WindowsManager)) : _instance;
            }
        }
    }

    private void Start()
    {
        SceneManager.activeSceneChanged += OnSceneChanged;
    }
    
    private void OnSceneChanged(Scene scene1, Scene scene2)
    {
        // A scene change destroys the open windows without going through RemoveOpened, so the
        // curtain count is reset here and the destroyed windows leave the lists.
        _curtainCounter = 0;
        _openedWindows.RemoveAll(window => window == null);
        _openedPopups.RemoveAll(window => window == null);
    }

    /// <summary>
    /// Returns null when no prefab exists at path. Otherwise the order is: take the curtain (unless
    /// the prefab is a Panel), clone the prefab inactive, hide the current top of the matching
    /// stack, then push the new window. The returned window is still inactive, because this method
    /// never activates it.
    /// </summary>
    public BaseWindow Show(string path)
    {
        var windowPrefab = GetWindowPrefab(path);
        if (windowPrefab == null)
        {
            return null;
        }

        // The curtain is created before the window is cloned. Both are appended to the same
        // canvas, so the curtain becomes the earlier sibling and draws behind the new window.
        if (windowPrefab.GetComponent<BaseWindow>().windowType != WindowType.Panel)
        {
            AddCurtain();
        }

        var window = Instantiate(windowPrefab);

        if (window == null)
        {
            return null;
        }

        var w = window.GetComponent<BaseWindow>();

        // This must run before AddOpened. Otherwise the new window would already be the top of the
        // stack and would hide itself.
        HideLastOpened(w);
        AddOpened(w);

        return w;
    }

    /// <summary>
    /// Clones the prefab, resets its local position and scale, deactivates it, and parents it to
    /// the windows canvas with worldPositionStays false so those local values hold. A canvas tagged
    /// "WindowsUI" must exist, because GetWindowsCanvas can return null and its transform is used
    /// directly.
    /// </summary>
    private GameObject Instantiate(Transform prefab)
    {
        if (prefab == null)
        {
            return null;
        }
        
        var window = Instantiate<Transform>(prefab);
        window.localPosition = Vector3.zero;
        window.localScale = Vector3.one;
        window.gameObject.SetActive(false);
        window.SetParent(GetWindowsCanvas().transform, false);

        return window.gameObject;
    }

    /// <summary>
    /// Resources.Load returns null when nothing is at path or the asset's root has no
    /// RectTransform; Show then returns null.
    /// </summary>
    private RectTransform GetWindowPrefab(string path)
    {
        return Resources.Load<RectTransform>(path);
    }

    /// <summary>
    /// Caches the Canvas on the object tagged "MainUI". That object must exist, because the lookup
    /// result is used without a null check.
    /// </summary>
    public Canvas GetCurrentCanvas()
    {
        if (_canvas == null)
        {
            var go = GameObject.FindGameObjectWithTag("MainUI");
            _canvas = go.GetComponent<Canvas>();
        }

        return _canvas;
    }

    /// <summary>
    /// Takes the first camera in Camera.allCameras that has a TranslucentImageSource and caches it.
    /// If no camera has one, the field stays null and the search repeats on the next call.
    /// </summary>
    public TranslucentImageSource GetCurrentTranslucentSource()
    {
        if (_transulantSource == null)
        {
            var cams = Camera.allCameras;
            
            foreach (var cam in cams)
            {
                var transSource = cam.GetComponent<TranslucentImageSource>();

                if (transSource != null)
                {
                    _transulantSource = transSource;
                    break;
                }
            }
        }

        return _transulantSource;
    }

    /// <summary>
    /// Cached lookup of the canvas tagged "WindowsUI". It returns null without failing when no such
    /// object exists, and looks again on the next call.
    /// </summary>
    public Canvas GetWindowsCanvas()
    {
        if (_windowsCanvas == null)
        {
            var go = GameObject.FindGameObjectWithTag("WindowsUI");
            if (go != null)
            {
                _windowsCanvas = go.GetComponent<Canvas>();
            }
        }

        return _windowsCanvas;
    }

    private void AddOpened(BaseWindow window)
    {
        if (window.windowType == WindowType.Popup)
        {
            _openedPopups.Add(window);
        }
        else
        {
            _openedWindows.Add(window);
        }
    }

    /// <summary>
    /// Removes the window from the stack of its kind; List.Remove does nothing if the window is
    /// absent. For non-Panel kinds it then releases one curtain count whether or not the window was
    /// found.
    /// </summary>
    public void RemoveOpened(BaseWindow window)
    {
        if (window.windowType == WindowType.Popup)
        {
            _openedPopups.Remove(window);
        }
        else
        {
            _openedWindows.Remove(window);
        }

        if (window.windowType != WindowType.Panel)
        {
            RemoveCurtain();
        }

        if (_openedWindows.Count == 0 && _openedPopups.Count == 0 && OnAllWindowsClose != null)
        {
            OnAllWindowsClose();
        }
    }

    /// <summary>
    /// Only empties the stacks. It does not destroy objects, touch the curtain counter or raise
    /// OnAllWindowsClose.
    /// </summary>
    public void RemoveAllOpened()
    {
        _openedWindows.Clear();
        _openedPopups.Clear();
    }

    public int GetOpenWindowsCount()
    {
        return _openedWindows.Count;
    }

    public int GetOpenPopupsCount()
    {
        return _openedPopups.Count;
    }

    /// <summary>
    /// Each pass closes the current top, and the loop stops when CloseLastOpened finds no window.
    /// The loop can only end if each close call takes its window off the stack before returning.
    /// </summary>
    public void CloseAll(bool immediately)
    {
        while (CloseLastOpened(immediately))
        {
        }
    }

    /// <summary>
    /// Releases one curtain count for every popup and for every non-Panel window, which matches
    /// what Show took for them. It then destroys the objects (Unity completes Destroy at the end of
    /// the frame) and clears both stacks.
    /// </summary>
    public void DestroyAll()
    {
        foreach (var popup in _openedPopups)
        {
            RemoveCurtain();
            Destroy(popup.gameObject);                
        }

        foreach (var win in _openedWindows)
        {
            if (win.windowType != WindowType.Panel)
            {
                RemoveCurtain();
            }
            Destroy(win.gameObject);                
        }

        RemoveAllOpened();
    }

    /// <summary>
    /// Same pick as CloseLastOpened: the top popup if any, otherwise the top window, otherwise
    /// null.
    /// </summary>
    public BaseWindow GetLasOpened()
    {
        BaseWindow closedWindow = null;

        if (_openedPopups.Count > 0)
        {
            closedWindow = _openedPopups[_openedPopups.Count - 1];
        }
        else if (_openedWindows.Count > 0)
        {
            closedWindow = _openedWindows[_openedWindows.Count - 1];
        }

        return closedWindow;
    }

    /// <summary>
    /// Shows the top of the stack of closedWindow's kind, popup or non-popup; this is the
    /// counterpart of HideLastOpened. If that stack is empty, nothing happens.
    /// </summary>
    public void ShowLastOpened(BaseWindow closedWindow)
    {
        BaseWindow window = null;

        if (closedWindow.windowType == WindowType.Popup)
        {
            if (_openedPopups.Count > 0)
            {
                window = _openedPopups[_openedPopups.Count - 1];
            }
        }
        else
        {
            if (_openedWindows.Count > 0)
            {
                window = _openedWindows[_openedWindows.Count - 1];
            }
        }

        if (window != null)
        {
            window.Show();
        }
    }

    /// <summary>
    /// Only the stack of the same kind is touched. Opening a popup therefore hides the previous
    /// popup but leaves the window beneath it visible.
    /// </summary>
    private void HideLastOpened(BaseWindow closedWindow)
    {
        BaseWindow window = null;

        if (closedWindow.windowType == WindowType.Popup)
        {
            if (_openedPopups.Count > 0)
            {
                window = _openedPopups[_openedPopups.Count - 1];
            }
        }
        else
        {
            if (_openedWindows.Count > 0)
            {
                window = _openedWindows[_openedWindows.Count - 1];
            }
        }

        if (window != null)
        {
            window.Hide();
        }        
    }
    
    /// <summary>
    /// Returns whether a window was found to close. Popups are always closed before any window.
    /// </summary>
    public bool CloseLastOpened(bool immediately = false)
    {
        BaseWindow window = null;

        if (_openedPopups.Count > 0)
        {
            window = _openedPopups[_openedPopups.Count - 1];
        }
        else if (_openedWindows.Count > 0)
        {
            window = _openedWindows[_openedWindows.Count - 1];
        }

        if (window != null)
        {
            if (immediately)
            {
                window.CloseImmediately();
            }
            else
            {
                window.Close();
            }
        }

        return (window != null);
    }

    /// <summary>
    /// The counter goes up on every call, even when the curtain already exists or there is no
    /// prefab, so each later RemoveCurtain stays balanced.
    /// </summary>
    private void AddCurtain()
    {
        _curtainCounter++;

        if (_curtain != null)
        {
            return;
        }

        if (_curtainPrefab == null)
        {
            return;
        }

        // The curtain starts fully transparent. It is stretched over the whole windows canvas by
        // zeroing both offsets, then fades to opaque over 0.4 seconds.
        _curtain = Instantiate(_curtainPrefab).GetComponent<TranslucentImage>();
        _curtain.gameObject.SetActive(true);
        var color = _curtain.color;
        color.a = 0;
        _curtain.color = color;
        _curtain.transform.localPosition = Vector3.zero;
        _curtain.transform.localScale = Vector3.one;
        _curtain.transform.SetParent(GetWindowsCanvas().transform, false);
        var crect = _curtain.GetComponent<RectTransform>();
        crect.offsetMax = Vector2.zero;
        crect.offsetMin = Vector2.zero;
        _curtain.DOFade(1, 0.4f);

        UpdateCanvas(true, null);
    }

    /// <summary>
    /// The count never goes below zero. Only the call that brings it to zero removes the curtain.
    /// </summary>
    private void RemoveCurtain()
    {
        if (_curtainCounter > 0)
        {
            _curtainCounter--;
        }

        if (_curtainCounter > 0)
        {
            return;
        }

        if (_curtain != null)
        {
            UpdateCanvas(false, null);
            // The curtain stops catching raycasts so it no longer blocks input during its
            // 0.3-second fade. The object is captured in obj because _curtain is set to null
            // before the tween finishes. A new AddCurtain can then build a fresh curtain while the
            // old one is still fading.
            _curtain.raycastTarget = false;
            var obj = _curtain.gameObject;
            _curtain.DOFade(0, 0.3f).OnComplete(() =>
            {
                Destroy(obj);
            });
            _curtain = null;
        }
    }

    /// <summary>
    /// Does nothing if no camera has a TranslucentImageSource. Otherwise it turns the source on or
    /// off to match the curtain, then kills any pending show tween. Killing it stops the tween's
    /// completion from hiding the main canvas after the curtain has already gone.
    /// </summary>
    private void UpdateCanvas(bool isCurtainOpened, Transform newParent = null)
    {
        GetCurrentCanvas();
        GetCurrentTranslucentSource();

        if (_transulantSource == null)
        {
            return;
        }

        _transulantSource.enabled = isCurtainOpened;

        if (_curtainShowSequence != null)
        {
            _curtainShowSequence.Kill(false);
            _curtainShowSequence = null;
        }

        // When a parent is given, the blur is held at once and the curtain is reparented. After
        // SetParent the curtain is the last child, so index childCount - 2 places it just before
        // the child that was last before it.
        if (newParent != null)
        {
            _transulantSource.maxUpdateRate = 0;
            _canvas.gameObject.SetActive(false);
            _curtain.transform.SetParent(newParent);
            _curtain.transform.SetSiblingIndex(newParent.childCount - 2);
        }
        else if (isCurtainOpened)
        {
            // The blur Size rises to 6 over 0.4 seconds and then settles to 4 over 0.2 seconds. On
            // completion, the source's maximum update rate is set to 0 and the main canvas is
            // deactivated behind the curtain.
            _curtainShowSequence = DOTween.Sequence()
                .Append(DOTween.To(() => _transulantSource.Size, x => _transulantSource.Size = x, 6, 0.4f))
                .Append(DOTween.To(() => _transulantSource.Size, x => _transulantSource.Size = x, 4, 0.2f))
                .Play()
                .OnComplete(() =>
                {
                    _transulantSource.maxUpdateRate = 0;
                    _canvas.gameObject.SetActive(false);
                });
        }
        else
        {
            // Closing the curtain lifts the update-rate cap and shows the main UI canvas again.
            _transulantSource.maxUpdateRate = Mathf.Infinity;
            _canvas.gameObject.SetActive(true);
        }
    }

    #region Show Windows

    /// <summary>
    /// Each helper casts Show's result with "as". A missing prefab, or one whose BaseWindow is not
    /// the expected type, gives null, and the Open call then throws. All helpers play their sound
    /// at volume 0.05.
    /// </summary>
    public void ShowInternetAlertWindow(Action closeCallback = null)
    {
        var win = Show("InternetAlertWindow") as InternetAlertWindow;
        win.Open(closeCallback);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }

    public void ShowAlertWindow(string title, string description, Action<bool> onDone = null)
    {
        var win = Show("AlertWindow") as AlertWindow;
        win.Open(title, description, onDone);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }

    public BoardAlertWindow ShowBoardAlertWindow(BoardAlertWindow.Type type = BoardAlertWindow.Type.NoContent)
    {
        var win = Show("BoardAlertWindow") as BoardAlertWindow;
        win.Open(type);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
        return win;
    }

    /// <summary>
    /// The soft-alert, all-levels-done and both decor helpers share the InfoAlertWindow prefab.
    /// They differ only in which localized alert text they pass to Open.
    /// </summary>
    public InfoAlertWindow ShowSoftAlertWindow(Action closeCallback = null, Action confirmCallback = null, Action cancelCallback = null)
    {
        var win = Show("InfoAlertWindow") as InfoAlertWindow;
        var alertData = Localization.Instance.locale.UI.alerts.soft;
        win.Open(closeCallback, confirmCallback, cancelCallback, alertData.title, alertData.description, alertData.button);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
        return win;
    }

    public InfoAlertWindow ShowAllLevelsDoneAlertWindow(Action closeCallback = null, Action confirmCallback = null, Action cancelCallback = null)
    {
        var win = Show("InfoAlertWindow") as InfoAlertWindow;
        var alertData = Localization.Instance.locale.UI.alerts.levels;
        win.Open(closeCallback, confirmCallback, cancelCallback, alertData.title, alertData.description, alertData.button);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
        return win;
    }

    /// <summary>
    /// Uses the "like" description from the shared decor-conditions text. The house variant below
    /// uses descriptionHouse with the same title and button.
    /// </summary>
    public InfoAlertWindow ShowDecorLikeConditionAlertWindow(Action closeCallback = null, Action confirmCallback = null, Action cancelCallback = null)
    {
        var win = Show("InfoAlertWindow") as InfoAlertWindow;
        var alertData = Localization.Instance.locale.UI.alerts.decorConditions;
        win.Open(closeCallback, confirmCallback, cancelCallback, alertData.title, alertData.descriptionLike, alertData.button);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
        return win;
    }

    public InfoAlertWindow ShowDecorHouseConditionAlertWindow(Action closeCallback = null, Action confirmCallback = null, Action cancelCallback = null)
    {
        var win = Show("InfoAlertWindow") as InfoAlertWindow;
        var alertData = Localization.Instance.locale.UI.alerts.decorConditions;
        win.Open(closeCallback, confirmCallback, cancelCallback, alertData.title, alertData.descriptionHouse, alertData.button);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
        return win;
    }

    /// <summary>
    /// The drops are passed straight through to the window's Open together with the callback.
    /// </summary>
    public void ShowDropAlertWindow(Drops drops, Action callback = null)
    {
        var win = Show("DropAlertWindow") as DropAlertWindow;
        win.Open(drops, callback);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }

    /// <summary>
    /// The settings and locale helpers return the window so callers can keep working with it after
    /// Open.
    /// </summary>
    public MainSettingsWindow ShowSettingsWindow()
    {
        var win = Show("MainSettingsWindow") as MainSettingsWindow;
        win.Open();
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
        return win;
    }

    public void ShowLevelSettingstWindow(Action callback = null)
    {
        var win = Show("LevelSettingsWindow") as LevelSettingsWindow;
        win.Open(callback);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }
    
    public LocaleSettingsWindow ShowLocaleSettingsWindow()
    {
        var win = Show("LocaleSettingsWindow") as LocaleSettingsWindow;
        win.Open();
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
        return win;
    }

    public void ShowPlayerRenameWindow(Action callback = null)
    {
        var win = Show("PlayerRenameWindow") as PlayerRenameWindow;
        win.Open(callback);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }

    public void ShowHouseStartWindow(Action callback = null)
    {
        var win = Show("HouseStartWindow") as HouseStartWindow;
        win.Open(callback);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }

    public void ShowBankWindow(Action callback = null)
    {
        var win = Show("BankWindow") as BankWindow;
        win.Open(callback);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }

    public void ShowLikesWindow(Action callback = null)
    {
        var win = Show("LikesWindow") as LikesWindow;
        win.Open(callback);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }

    /// <summary>
    /// The prefab path "BattleEndWindow" is expected to hold a BattleResultWindow component; any
    /// other type makes the cast null.
    /// </summary>
    public void ShowBattleResultWindow(BattleData battle, BattleResultData battleResult, Action callback = null)
    {
        var win = Show("BattleEndWindow") as BattleResultWindow;
        win.Open(battle, battleResult, callback);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }

    public void ShowAllStarsWindow(Action callback = null)
    {
        var win = Show("AllStarsWindow") as AllStarsWindow;
        win.Open(callback);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }

    /// <summary>
    /// The finalizer and both callbacks are handed to the window unchanged.
    /// </summary>
    public void ShowDesignEndWindow(DesignFinalizer designFinalizer, Action closeCallback = null, Action confirmCallback = null)
    {
        var win = Show("DesignEndWindow") as DesignEndWindow;
        win.Open(designFinalizer, closeCallback, confirmCallback);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }

    /// <summary>
    /// Plays the end-of-house sound instead of the usual pop-up sound.
    /// </summary>
    public void ShowHouseEndWindow(int hardDropCount = 0, Action callback = null)
    {
        var win = Show("HouseEndWindow") as HouseEndWindow;
        win.Open(hardDropCount, callback);
        AudioManager.Instance.PlaySound("UI/end_home", false, 0.05f);
    }

    /// <summary>
    /// Plays the fanfare sound; reward and bonus default to 0 when omitted.
    /// </summary>
    public void ShowLevelCompleteWindow(int reward = 0, int bonus = 0, Action callback = null)
    {
        var win = Show("LevelCompleteWindow") as LevelCompleteWindow;
        win.Open(reward, bonus, callback);
        AudioManager.Instance.PlaySound("UI/fanfare", false, 0.05f);
    }

    /// <summary>
    /// Unlike the completion window, reward and bonus are required here, and the window is returned
    /// to the caller.
    /// </summary>
    public LevelStartWindow ShowLevelStartWindow(int reward, int bonus)
    {
        var win = Show("LevelStartWindow") as LevelStartWindow;
        win.Open(reward, bonus);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
        return win;
    }

    /// <summary>
    /// Plays the defeat sound and passes the failed level's data to the window.
    /// </summary>
    public void ShowLevelFailWindow(LevelData level, Action callback = null)
    {
        var win = Show("LevelFailWindow") as LevelFailWindow;
        win.Open(level, callback);
        AudioManager.Instance.PlaySound("UI/defeat", false, 0.05f);
    }

    public void ShowDesignGoalsWindow(Action callback = null)
    {
        var win = Show("DesignGoalsWindow") as DesignGoalsWindow;
        win.Open(callback);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }
    
    public void ShowHelpWindow(Action callback = null)
    {
        var win = Show("HelpWindow") as HelpWindow;
        win.Open(callback);
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }
    
    /// <summary>
    /// Opens the action window with no arguments and no callback.
    /// </summary>
    public void ShowActionWindow()
    {
        var win = Show("ActionWindow") as ActionWindow;
        win.Open();
        AudioManager.Instance.PlaySound("UI/pop_up", false, 0.05f);
    }

    #endregion
}
