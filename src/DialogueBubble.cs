/*
 * Dialogue bubble with header and body text. Setup pins it to a corner chosen by the direction
 * string and mirrors the background to match. Show and Hide set Animator bools. They register
 * OnAnimationShowComplete or OnAnimationHideComplete on the AnimatorStateEvent, keyed by state
 * name, so OnShown or OnHide runs when "idle" or "hidden" is entered. If the bubble is already in
 * that state, the callback runs at once. Setup must come before Show and Hide, since it fetches
 * _stateEvent. ShowTextChange swaps the content halfway through a shrink-and-grow tween.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DialogueBubble : MonoBehaviour
{
    /// <summary>
    /// Direction keys for Setup. The name is the corner that gets the pivot and anchors.
    /// </summary>
    public const string FROM_RIGHT_TOP = "RightTop";
    public const string FROM_RIGHT_BOTTOM = "RightBottom";
    public const string FROM_LEFT_BOTTOM = "LeftBottom";
    public const string FROM_LEFT_TOP = "LeftTop";

    public System.Action OnHide;
    public System.Action OnShown;

    [SerializeField] private Animator _animator;
    [SerializeField] private Text _text;
    [SerializeField] private Text _header;
    [SerializeField] private RectTransform _bubbleBackground;

    /// <summary>
    /// Set while a hide is pending, so repeated Hide calls return early. Cleared by Show or when
    /// the hide completes.
    /// </summary>
    private bool _isHideInProgress;

    private AnimatorStateEvent _stateEvent;

    public RectTransform RectTransform { get; private set; }

    private void Awake()
    {
    }

    public void Load( string header, string text )
    {
        _header.text = header;
        _text.text = text;
    }

    /// <summary>
    /// An unknown direction leaves pivot, anchors, alignment and background scale unchanged but
    /// still sets the position.
    /// </summary>
    public void Setup( Vector3 position, Vector2 offset, string direction = FROM_LEFT_TOP )
    {
        RectTransform = GetComponent<RectTransform>();

        switch (direction)
        {
            case FROM_LEFT_TOP:
                _bubbleBackground.localScale = Vector3.one;
                RectTransform.pivot = Vector2.up;
                RectTransform.anchorMin = Vector2.up;
                RectTransform.anchorMax = Vector2.up;
                _header.alignment = TextAnchor.UpperLeft;
                _text.alignment = TextAnchor.UpperLeft;
                break;

            case FROM_LEFT_BOTTOM:
                // Negative scale mirrors the background: the bottom variants flip it vertically,
                // and the right variants flip it horizontally.
                _bubbleBackground.localScale = new Vector3(1, -1, 1);
                RectTransform.pivot = Vector2.zero;
                RectTransform.anchorMin = Vector2.zero;
                RectTransform.anchorMax = Vector2.zero;
                _header.alignment = TextAnchor.UpperLeft;
                _text.alignment = TextAnchor.UpperLeft;
                break;

            case FROM_RIGHT_TOP:
                _bubbleBackground.localScale = new Vector3(-1, 1, 1);
                RectTransform.pivot = Vector2.one;
                RectTransform.anchorMin = Vector2.one;
                RectTransform.anchorMax = Vector2.one;
                _header.alignment = TextAnchor.UpperRight;
                _text.alignment = TextAnchor.UpperRight;
                break;

            case FROM_RIGHT_BOTTOM:
                _bubbleBackground.localScale = new Vector3(-1, -1, 1);
                RectTransform.pivot = Vector2.right;
                RectTransform.anchorMin = Vector2.right;
                RectTransform.anchorMax = Vector2.right;
                _header.alignment = TextAnchor.UpperRight;
                _text.alignment = TextAnchor.UpperRight;
                break;
        }
        // Fetched here, which is why Show and Hide need Setup to have run.
        _stateEvent = GetComponent<AnimatorStateEvent>();
        RectTransform.localPosition = position;
    }

    public void Show()
    {
        _isHideInProgress = false;
        // The state is read from _stateEvent.animator, while the bools below go to the serialized
        // _animator.
        if (_stateEvent.animator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
        {
            OnAnimationShowComplete();
            return;
        }

        // Added only when the key is absent, so repeated Show calls don't register it twice.
        if (!_stateEvent.statesEnterActions.ContainsKey("idle"))
        {
            _stateEvent.statesEnterActions.Add("idle",OnAnimationShowComplete);
        }

        _animator.SetBool("needShow", true);
        _animator.SetBool("needHide", false);
    }

    private void OnAnimationShowComplete()
    {
        if (OnShown != null)
        {
            OnShown();
        }
    }

    public void Hide()
    {
        if (_isHideInProgress)
        {
            return;
        }

        // Already hidden: OnHide fires at once and no hide is marked as pending.
        if (_stateEvent.animator.GetCurrentAnimatorStateInfo(0).IsName("hidden"))
        {
            OnAnimationHideComplete();
            return;
        }

        _isHideInProgress = true;
        // Kills a running text change so it can't finish during the hide.
        ClearTweens();

        if (!_stateEvent.statesEnterActions.ContainsKey("hidden"))
        {
            _stateEvent.statesEnterActions.Add("hidden", OnAnimationHideComplete);
        }

        _animator.SetBool("needShow", false);
        _animator.SetBool("needHide", true);
    }

    private void OnAnimationHideComplete()
    {
        _isHideInProgress = false;

        if (OnHide != null)
        {
            OnHide();
        }
    }

    /// <summary>
    /// Text fades out by 0.08 s, and the bubble shrinks to 0.9 by 0.24 s, when Load swaps the
    /// content. It grows back by 0.40 s and the text fades in by 0.56 s.
    /// </summary>
    public void ShowTextChange( string header, string text )
    {
        var sequence = DOTween.Sequence();

        sequence.Append(_text.DOFade(0, 0.08f));
        sequence.Append(gameObject.transform.DOScale(0.9f, 0.16f).OnComplete(() =>
        {
            Load(header, text);
        }));
        sequence.Append(gameObject.transform.DOScale(1.0f, 0.16f));
        sequence.Append(_text.DOFade(1, 0.16f));
    }

    /// <summary>
    /// Kills the tweens on the text and the transform, which stops the pieces of a running text
    /// change.
    /// </summary>
    private void ClearTweens()
    {
        if (_text != null)
        {
            _text.DOKill();
        }
        if (gameObject.transform != null)
        {
            gameObject.transform.DOKill();
        }
    }

    private void OnDestroy()
    {
        ClearTweens();
    }
}
