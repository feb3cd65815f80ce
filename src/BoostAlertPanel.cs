/*
 * Shows a purchase prompt for one boost that slides up into its laid-out position and back down
 * below it. Load supplies the boost and a one-shot result callback. OK buys the boost, or grants
 * it while a tutorial lock is active, and reports true; Cancel or a click outside the panel
 * reports false. A failed purchase opens the bank window, and while that window is flagged open,
 * outside clicks are ignored. Init must run before Show or Hide, because it caches the
 * RectTransform and resting position that they animate.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

// ReSharper disable once CheckNamespace
public class BoostAlertPanel : MonoBehaviour
{
    public Action OnBoostAlertShowAnimationDone;
    public Action OnBoostAlertHide;

    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _price;
    [SerializeField]
    private Text _description;
    [SerializeField]
    private Button _okBtn;
    [SerializeField]
    private Button _cancelBtn;

    private Vector2 _originalPosition;
    private Action<bool> _callback;
    private Sequence _sequence;
    private BoostLibItem _boost;
    private RectTransform _rt;
    private const float ANIM_DURATION = 0.7f;
    /// <summary>
    /// Set when the bank window is opened from this panel or from the hard panel button; while it
    /// is true, Update does not close the panel on outside clicks.
    /// </summary>
    private bool _bankWindowIsOpen;

    private Button _hardPanelButton;

    public bool isShowing;
    public bool isShown;

    /// <summary>
    /// While true, the price shows the free label, Cancel and outside clicks are ignored, and OK
    /// succeeds without a purchase.
    /// </summary>
    private bool _lockedByTutorial;

    public Button OkBtn
    {
        get { return _okBtn; }
    }

    public void Init()
    {
        _rt = GetComponent<RectTransform>();
        _originalPosition = _rt.anchoredPosition;
        _okBtn.onClick.AddListener(OnOkBtnClick);
        _cancelBtn.onClick.AddListener(OnCancelBtnClick);

        // The hard panel is hidden (inactive) from LevelScreen.Init on, so inactive children count.
        var panel = LevelScreen.Instance.GetHardPanel();
        // The includeInactive flag finds the button even while the hard panel is hidden.
        _hardPanelButton = panel.GetComponentInChildren<Button>(true);
        _hardPanelButton.onClick.AddListener(OnHardPanelButtonClick);
    }

    private void OnHardPanelButtonClick()
    {
        _bankWindowIsOpen = true;
    }

    public void LockByTutorial()
    {
        _lockedByTutorial = true;
        _price.text = Localization.Instance.locale.tutorial.boostBuy.free;
        var sizeFitter = _price.GetComponent<ContentSizeFitter>();
        // The text has just changed length, so the horizontal layout is recomputed now rather than
        // on the next layout pass.
        sizeFitter.SetLayoutHorizontal();
    }

    public void UnlockByTutorial()
    {
        _lockedByTutorial = false;

        if (_boost != null)
        {
            _price.text = _boost.Price.GetHard().ToString();    
        }

        // Releasing the lock while the panel is visible answers the pending callback with false.
        if (isShown || isShowing)
        {
            FireCallback(false);
        }
    }

    public void Load(Action<bool> callback, BoostLibItem boost)
    {
        _callback = callback;
        _boost = boost;
        // Load overwrites any callback that has not fired yet, so only the latest caller is
        // answered.
        _price.text = _boost.Price.GetHard().ToString();
        _title.text = _boost.title;
        _description.text = _boost.description;
    }

    private void OnOkBtnClick()
    {
        if (_callback == null)
        {
            return;
        }

        if (_lockedByTutorial)
        {
            FireCallback(true);
            return;
        }

        var level = LevelScreen.Instance.Level;
        var conManager = level.conditionManager;
        // A successful purchase logs a buy and a spend of the same price, then reports success. A
        // failed purchase keeps the callback pending and opens the bank instead.
        if (PurchaseController.Instance.PurchaseLevelBoost(_boost))
        {
            LogManager.Instance.Table.AddBoostBuy(
                LevelScreen.levelId,
                level.LibItem.order,
                _boost.id,
                level.LeftTurnCount,
                _boost.Price.Count,
                0,
                conManager.GetIds(),
                conManager.GetPercentages());

            LogManager.Instance.Table.AddBoostSpend(
                LevelScreen.levelId,
                level.LibItem.order,
                _boost.id,
                _boost.Price.Count,
                0,
                conManager.GetIds(),
                conManager.GetPercentages());


            ExternalLoggerManager.Instance.LogBoostPurchased(_boost);
            FireCallback(true);
            return;
        }
        _bankWindowIsOpen = true;
        WindowsManager.Instance.ShowBankWindow(OnBankWindowClosed);
    }

    private void OnBankWindowClosed()
    {
        _bankWindowIsOpen = false;
    }

    private void OnCancelBtnClick()
    {
        if (_lockedByTutorial)
        {
            return;
        }

        FireCallback(false);
    }

    public void Hide()
    {
        if (_sequence != null)
        {
            // Kill(false) stops the running slide without completing it, so that slide's
            // OnComplete handler never runs.
            _sequence.Kill(false);
        }

        isShowing = false;
        isShown = false;
        _sequence = DOTween.Sequence();
        // Slides down by the panel's own height plus 5 units. For example, a resting y of 0 and a
        // height of 300 give a target y of -305.
        _sequence.Insert(0f, _rt.DOAnchorPosY(_originalPosition.y - _rt.sizeDelta.y - 5, ANIM_DURATION));
        _sequence.OnComplete(OnHideDone);
    }

    public void Show()
    {
        isShowing = true;
        // The object is activated before the slide, because OnHideDone deactivated it.
        gameObject.SetActive(true);

        if (_sequence != null)
        {
            _sequence.Kill(false);
        }

        _sequence = DOTween.Sequence();
        _sequence.Insert(0f, _rt.DOAnchorPosY(_originalPosition.y, ANIM_DURATION));
        _sequence.OnComplete(OnShowDone);
    }

    private void Update()
    {
        if (_boost != null)
        {
            // The extra-turns boost is never closed by clicking outside the panel.
            if (_boost.id != BoostLibrary.ID_EXTRA_TURNS)
            {
                if (!_bankWindowIsOpen)
                {
                    if (_lockedByTutorial)
                    {
                        return;
                    }

                    if (CheckIfClickedOutside())
                    {
                        FireCallback(false);
                    }
                }
            }
        }
    }

    private void OnShowDone()
    {
        isShowing = false;
        isShown = true;

        if (OnBoostAlertShowAnimationDone != null)
        {
            OnBoostAlertShowAnimationDone();
        }
    }

    private void OnHideDone()
    {
        gameObject.SetActive(false);

        if (OnBoostAlertHide != null)
        {
            OnBoostAlertHide.Invoke();
        }
    }

    private bool CheckIfClickedOutside()
    {
        if (Input.GetMouseButtonDown(0))
        {
            var cam = CameraHelper.GetUiCamera();

            // A press counts as outside only when it misses both the panel and the hard panel
            // button, so pressing that button does not close the alert.
            return !RectTransformUtility.RectangleContainsScreenPoint(_rt, Input.mousePosition, cam) && 
                   !RectTransformUtility.RectangleContainsScreenPoint(_hardPanelButton.transform.GetComponent<RectTransform>(), Input.mousePosition, cam);
        }
        return false;
    }

    private void FireCallback(bool success)
    {
        if (_callback != null)
        {
            _callback(success);
            // The callback is cleared after its first call, so repeated closes, such as Cancel
            // followed by an outside click, report only once.
            _callback = null;
        }
    }
}
