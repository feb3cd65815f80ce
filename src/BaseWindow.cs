/*
 * Drives the shared life cycle of UI windows. Open calls Load and then Show, and Show activates
 * the object and registers a callback for the animator entering its "Idle" state; that callback
 * adds the back-command listener and raises OnShowDone. Close removes the window from the
 * manager's opened list, then either sets the animator's "needClose" flag and waits for the
 * "Closed" state or completes at once. OnCloseAnimDone asks the manager to show the last opened
 * window, destroys the object and raises OnCloseDone once. Update closes the window on a left
 * click outside its rectangle unless it is closed, inactive or a scene is loading.
 */
using System;
using UnityEngine;

public class BaseWindow : MonoBehaviour
{
    [SerializeField] protected Animator _animation = null;
    private AnimatorStateEvent _animationStateEvent = null;

    protected bool _isClosed = false;

    [Header("Base")]
    [SerializeField] public WindowsManager.WindowType windowType = WindowsManager.WindowType.Window;

    /// <summary>
    /// Invoked after show animation
    /// </summary>
    public event Action OnShowDone;

    /// <summary>
    /// Invoked after close animation or immediately (if animation was null)
    /// </summary>
    public event Action OnCloseDone;

    public void Open(params object[] options)
    {
        Load(options);
        Show();
    }

    protected virtual void Start()
    {
        if (_animation != null && _animationStateEvent == null)
        {
            _animationStateEvent = _animation.GetComponent<AnimatorStateEvent>();
        }
    }

    public virtual void Load(params object[] options)
    {
        // Zeroing both offsets makes the rect's edges sit exactly on its anchors, for Window and
        // Panel types only.
        if (windowType == WindowsManager.WindowType.Window || windowType == WindowsManager.WindowType.Panel)
        {
            RectTransform rt = GetComponent<RectTransform>();

            rt.offsetMax = Vector2.zero;
            rt.offsetMin = Vector2.zero;
        }
    }
    
    public virtual void Show()
    {
        gameObject.SetActive(true);
        AddShowAnimEvent(OnShowAnimDone);

        if (WindowsManager.Instance.OnWindowBeginShow != null)
        {
            WindowsManager.Instance.OnWindowBeginShow(this);
        }
    }
    public virtual void Close()
    {
        Main.Instance.globalInputController.RemoveBackCommandListener(Close);

        // The flag is set before the destroyed-object check, so Update stops acting even when the
        // rest of Close is skipped.
        _isClosed = true;

        // In Unity, "this == null" is true for a component whose object has been destroyed.
        if (this == null || gameObject == null)
        {
            return;
        }

        WindowsManager.Instance.RemoveOpened(this);

        if (gameObject.activeInHierarchy)
        {
            CloseAnimation(OnCloseAnimDone);
        }
        else
        {
            // An inactive window cannot play its close animation, so completion runs at once.
            OnCloseAnimDone();
        }
    }

    private void AddShowAnimEvent(Action callback)
    {
        if (_animation != null && _animationStateEvent == null)
        {
            _animationStateEvent = _animation.GetComponent<AnimatorStateEvent>();
        }

        // The callback is added only when no "Idle" entry exists yet, so an earlier registration
        // for that state is kept and this one is dropped.
        if (_animationStateEvent != null && !_animationStateEvent.statesEnterActions.ContainsKey("Idle"))
        {
            _animationStateEvent.statesEnterActions.Add("Idle", callback);
        }
        else if (_animationStateEvent == null)
        {
            // Without an animator there is no show animation: it is done after this frame, once the
            // opener has subscribed to OnShowDone.
            this.InvokeAfterWaitFrame(callback, 0);
        }
    }

    private void AddCloseAnimEvent(Action callback)
    {
        if (_animation != null && _animationStateEvent == null)
        {
            _animationStateEvent = _animation.GetComponent<AnimatorStateEvent>();
        }

        // The callback is registered only when an AnimatorStateEvent was found and no "Closed"
        // entry exists yet; no other path runs it here.
        if (_animationStateEvent != null && !_animationStateEvent.statesEnterActions.ContainsKey("Closed"))
        {
            _animationStateEvent.statesEnterActions.Add("Closed", callback);
        }
    }

    protected virtual void OnShowAnimDone()
    {
        Main.Instance.globalInputController.AddBackCommandListener(Close);

        if (OnShowDone != null)
        {
            OnShowDone();
        }
    }

    public virtual void Hide()
    {
        Main.Instance.globalInputController.RemoveBackCommandListener(Close);
        gameObject.SetActive(false);
    }
    
    protected virtual void CloseAnimation(Action callback)
    {
        if (_animation != null)
        {
            _animation.SetBool("needClose", true);
            AddCloseAnimEvent(callback);
        }
        else
        {
            callback();
        }
    }

    /// <summary>
    /// Deactivating first sends Close down its inactive branch, so completion runs at once with no
    /// animation.
    /// </summary>
    public virtual void CloseImmediately()
    {
        gameObject.SetActive(false);
        Close();
    }

    protected virtual void OnCloseAnimDone()
    {
        WindowsManager.Instance.ShowLastOpened(this);
        // Destroy is deferred to the end of the frame, so OnCloseDone handlers still see the
        // object alive.
        Destroy(gameObject);

        if (OnCloseDone != null)
        {
            OnCloseDone();
            // Clearing the event after raising it means a second completion raises nothing.
            OnCloseDone = null;
        }
    }

    private void Update()
    {
        if (_isClosed) return;
        if (!gameObject.activeSelf) return;
        if (Main.Instance.sceneController.isLoadingNow) return;

        if (CheckIfClickedOutside())
        {
            Close();
        }
    }

    protected virtual bool CheckIfClickedOutside()
    {
        if (!Input.GetMouseButtonDown(0)) return false;
        // The two-argument overload passes no camera, so the point is tested in screen space as
        // for an overlay canvas.
        return !RectTransformUtility.RectangleContainsScreenPoint(gameObject.GetComponent<RectTransform>(), 
            Input.mousePosition);
    }
}
