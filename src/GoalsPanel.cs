/*
 * Star goal button with a progress bar for the current house. Load takes the first house need with
 * a positive DecorStarCount as the target and subscribes to decor purchases and sales. Each
 * purchase or sale plays the bar's show animation; when the animator enters its Idle state, the
 * fill and highlight are tweened from the previous star total to the new one. When the house is
 * complete, the complete button replaces the normal button and blinks every BLINK_DELAY seconds
 * from Update.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Client;
using AssemblyCSharp;

public class GoalsPanel : MonoBehaviour, IHideableUI
{
    [SerializeField] BaseButton button;
    [SerializeField] BaseRoundButton completeButton;
    [SerializeField] Image progressBarFill;
    [SerializeField] Image progressBarHighlight;
    [SerializeField] Animator progressAnimator;
    [SerializeField] AnimatorStateEvent progressAnimListener;

    [SerializeField] GameObject bg;
    [SerializeField] GameObject starIcon;
    [SerializeField] GameObject pb;

    private const float PROGRESS_TWEEN_DURATION = 2f;
    float BLINK_DELAY;

    public BaseButton Button { get { return button; } }
    public BaseButton CompleteButton { get { return completeButton; } }
    public event Action OnClick;

    private int _maxStarCount;
    private int _oldStarCount;
    private Sequence _progressTween;
    private float _lastBlinkTimeLeft;
    private bool _canBlink = true;

    void Awake()
    {
        // Read once at Awake from client settings, in seconds, since it is compared with
        // accumulated Time.deltaTime.
        BLINK_DELAY = SettingsLibrary.Instance.client.goalPanelDelay;
    }

    public void Load(HouseLibItem currentHouse)
    {
        foreach (var itemdesign in currentHouse.need)
        {
            if (itemdesign.needs.DecorStarCount > 0)
            {
                _maxStarCount = itemdesign.needs.DecorStarCount;
                break;
            }
        }
        // Baseline for the first animated change; it is updated each time the bar animates.
        _oldStarCount = Main.Instance.player.GetDecorsWorthValue();

        button.AddListener(DispatchClick);
        completeButton.AddListener(DispatchClick);

        progressAnimListener.statesEnterActions.Add("Idle", OnShowProgressDone);

        Main.Instance.player.OnDecorPurchased += ShowProgress;
        Main.Instance.player.OnDecorSold += ShowProgress;
    }

    void Update()
    {
        TryBlink();
    }

    private void TryBlink()
    {
        // The guard skips only when blinking is off and the delay is nonzero. With a zero delay,
        // every frame reaches the check below and blinks.
        if (!_canBlink && BLINK_DELAY != 0f)
        {
            return;
        }

        _lastBlinkTimeLeft += Time.deltaTime;

        if (_lastBlinkTimeLeft >= BLINK_DELAY)
        {
            _lastBlinkTimeLeft = 0;

            completeButton.ShowBlink();
        }
    }

    void OnDestroy()
    {
        // Unsubscribes from the player's events so that purchases and sales made later no longer
        // call ShowProgress on this panel.
        Main.Instance.player.OnDecorPurchased -= ShowProgress;
        Main.Instance.player.OnDecorSold -= ShowProgress;

        button.RemoveListener(DispatchClick);
        completeButton.RemoveListener(DispatchClick);
    }

    void DispatchClick()
    {
        if (null != OnClick)
        {
            OnClick();
        }
    }

    public void Show()
    {
        TrySetComplete();

        bg.SetActive(true);
        starIcon.SetActive(true);
    }

    public void Hide()
    {
        // A running tween means the bar is visible, so the hide animation is triggered only in
        // that case.
        if (_progressTween != null)
        {
            _progressTween.Kill();
            _progressTween = null;

            progressAnimator.SetTrigger("needHide");
        }

        button.Hide();
        completeButton.Hide();
        _canBlink = false;

        bg.SetActive(false);
        starIcon.SetActive(false);
        pb.SetActive(false);
    }

    public void ShowProgress()
    {
        // A new purchase or sale during a tween stops it; the next Idle entry restarts from the
        // stored baseline.
        if (_progressTween != null)
        {
            _progressTween.Kill();
            _progressTween = null;
        }

        pb.SetActive(true);
        progressAnimator.SetTrigger("needShow");
    }

    private void OnShowProgressDone()
    {
        var newStarsCount = Main.Instance.player.GetDecorsWorthValue();

        var progress = newStarsCount / (float)_maxStarCount;
        if (progress > 1f)
        {
            progress = 1f;
        }

        // Example: target 10, previous total 4, new total 7, bar 200 units wide. The fill starts
        // at 0.4, and the highlight is placed at x 140 with width 60. The highlight then shrinks
        // to zero over 1.95 seconds while the fill grows to 0.7 over 2 seconds. Progress is capped
        // at 1, so totals above the target show a full bar.
        progressBarFill.fillAmount = _oldStarCount / (float)_maxStarCount;
        _oldStarCount = newStarsCount;

        var progressBarFillRectTransform = progressBarFill.rectTransform;

        var startProgressBarWidth = progressBarFillRectTransform.rect.width * progressBarFill.fillAmount;
        var endProgressBarWidth = progressBarFillRectTransform.rect.width * progress;
        var highlightWidth = endProgressBarWidth - startProgressBarWidth;

        var highlightRectTransform = progressBarHighlight.rectTransform;
        highlightRectTransform.anchoredPosition = new Vector2(endProgressBarWidth, highlightRectTransform.anchoredPosition.y);
        highlightRectTransform.sizeDelta = new Vector2(highlightWidth, highlightRectTransform.sizeDelta.y);

        _progressTween = DOTween.Sequence();
        _progressTween.Append(progressBarFill.DOFillAmount(progress, PROGRESS_TWEEN_DURATION));
        _progressTween.Insert(0, highlightRectTransform.DOSizeDelta(new Vector2(0f, highlightRectTransform.sizeDelta.y), PROGRESS_TWEEN_DURATION - 0.05f));
        _progressTween.OnComplete(OnProgressTweenDone);
    }

    private void OnProgressTweenDone()
    {
        _progressTween = null;

        // After the tween the bar is hidden, and the buttons are switched if the house has become
        // complete.
        progressAnimator.SetTrigger("needHide");

        TrySetComplete();
    }

    /// <summary>
    /// Also sets _canBlink, which decides whether TryBlink runs.
    /// </summary>
    private void TrySetComplete()
    {
        bool isComplete = Main.Instance.houseProgressController.IsHouseComplete;

        if (isComplete)
        {
            completeButton.Show();
            _canBlink = true;
            button.Hide();
        }
        else
        {
            completeButton.Hide();
            _canBlink = false;
            button.Show();
        }
    }

    public Transform GetStarTransform()
    {
        return starIcon.transform;
    }
}
