using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

    /// <summary>
    /// Shows a speech bubble for tutorial text. Setup places the bubble at a world position and
    /// chooses one corner from the direction string. That corner becomes its pivot and anchors, and
    /// the background is mirrored so the tail comes from that corner. Setup then resets the
    /// animator's needHide flag, caches the AnimatorStateEvent and adds the offset. Load replaces
    /// the text at once, while ShowTextChange swaps it inside a short fade-and-shrink animation.
    /// Hide kills running tweens, registers the hide-complete handler for the "empty" state and
    /// sets needHide; entering that state raises OnHide. Setup has to run before Hide because the
    /// state event is cached there.
    /// </summary>
    public class TutorialBubble : MonoBehaviour
    {
        public const string FROM_RIGHT_TOP = "RightTop";
        public const string FROM_RIGHT_BOTTOM = "RightBottom";
        public const string FROM_LEFT_BOTTOM = "LeftBottom";
        public const string FROM_LEFT_TOP = "LeftTop";

        [SerializeField] private Animator _animator;
        [SerializeField] private Text _text;
        [SerializeField] private RectTransform _bubbleBackground;

        public RectTransform RectTransform { get; private set; }

        public Action OnHide;

        private AnimatorStateEvent _stateEvent;

        private void Awake()
        {
        }

        public void Load(string text)
        {
            _text.text = text;
        }

        public void Setup(Vector3 position, Vector2 offset, string direction = FROM_LEFT_TOP)
        {
            RectTransform = GetComponent<RectTransform>();
            RectTransform.position = position;
            switch (direction)
            {
                case FROM_LEFT_TOP:
                    _bubbleBackground.localScale = Vector3.one;
                    // Pivot and both anchors use the same corner: (0, 1) here, the top-left. The
                    // bubble therefore grows away from that corner.
                    RectTransform.pivot = Vector2.up;
                    RectTransform.anchorMin = Vector2.up;
                    RectTransform.anchorMax = Vector2.up;
                    break;
                case FROM_LEFT_BOTTOM:
                    // Flipping the background vertically moves its tail to the bottom-left corner,
                    // matching the (0, 0) pivot.
                    _bubbleBackground.localScale = new Vector3(1f, -1f, 1f);
                    RectTransform.pivot = Vector2.zero;
                    RectTransform.anchorMin = Vector2.zero;
                    RectTransform.anchorMax = Vector2.zero;
                    break;
                case FROM_RIGHT_TOP:
                    _bubbleBackground.localScale = new Vector3(-1f, 1f, 1f);
                    RectTransform.pivot = Vector2.one;
                    RectTransform.anchorMin = Vector2.one;
                    RectTransform.anchorMax = Vector2.one;
                    break;
                case FROM_RIGHT_BOTTOM:
                    _bubbleBackground.localScale = new Vector3(-1f, -1f, 1f);
                    RectTransform.pivot = Vector2.right;
                    RectTransform.anchorMin = Vector2.right;
                    RectTransform.anchorMax = Vector2.right;
                    break;
            }

            // Resetting needHide lets a bubble that was hidden earlier show again.
            _animator.SetBool("needHide", false);

            _stateEvent = GetComponent<AnimatorStateEvent>();

            Vector3 newPosition = new Vector3(RectTransform.anchoredPosition3D.x + offset.x, RectTransform.anchoredPosition3D.y + offset.y,
                0f);
            RectTransform.anchoredPosition3D = newPosition;
        }

        public void Hide()
        {
            ClearTweens();
            // The key check keeps the handler registered only once across repeated Hide calls.
            if (!_stateEvent.statesEnterActions.ContainsKey("empty"))
            {
                _stateEvent.statesEnterActions.Add("empty", OnAnimationHideComplete);
            }

            _animator.SetBool("needHide", true);
        }

        private void OnAnimationHideComplete()
        {
            if (OnHide != null)
            {
                OnHide();
            }
        }

        public void ShowTextChange(string text)
        {
            // The sequence lasts 0.56 s: text fades out in 0.08 s, scale shrinks to 0.9 in 0.16 s,
            // scale grows back to 1 in 0.16 s, and text fades in over 0.16 s.
            Sequence j = DOTween.Sequence();
            j.Append(_text.DOFade(0, .08f));
            // The new text is loaded when the shrink ends, at 0.24 s, while it is fully
            // transparent, so the swap is never seen.
            j.Append(gameObject.transform.DOScale(.9f, .16f).OnComplete(() => { Load(text); }));
            j.Append(gameObject.transform.DOScale(1f, .16f));
            j.Append(_text.DOFade(1, .16f));
        }

        /// <summary>
        /// Called from Hide and from OnDestroy, so tweens on the text and transform stop before the
        /// bubble goes away.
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
