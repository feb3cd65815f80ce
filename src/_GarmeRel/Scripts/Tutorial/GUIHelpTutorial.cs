using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace _GarmeRel.Scripts.Tutorial
{
    /// <summary>
    /// "Press this button" step. The screen is dimmed but for the arrow target and the targets are
    /// raised above the dimming; the character slides in with a bubble of _bubbleText and an arrow
    /// points at _arrowTarget. A click on
    /// _targetButton (or, without one, OnUserClick) saves the step and hides the tooltip; the step
    /// completes when every hide animation counted in _animationsCounter has finished.
    /// </summary>
    public class GUIHelpTutorial : TutorialStep
    {
        private const float CHARACTER_ANIM_DURATION = .2f;
        private const float CHARACTER_HIDDEN_SHIFT = 550f;

        private static readonly Vector2 HIGHLIGHT_MULTIPLIER = new Vector2(1.04f, 1.04f);
        private static readonly Vector2 LEFT_CHARACTER_POSITION = new Vector2(150f, 0f);
        private static readonly Vector2 RIGHT_CHARACTER_POSITION = new Vector2(-150f, 0f);

        protected Button _targetButton;
        protected GameObject _arrowTarget;
        protected string _bubbleText;
        protected LocaleLibrary.TutorialLocale _locale;
        protected Transform _targetDefaultParent;
        protected GreenCurvedArrow _arrow;

        /// <summary>
        /// Number of shown parts (character, bubble, arrow) whose hide the step waits for.
        /// </summary>
        protected int _animationsCounter;

        private bool _isCharacterOnLeft = true;
        private Vector2 _bubbleOffset = new Vector2(260f, 500f);
        private string _bubbleDirection = TutorialBubble.FROM_LEFT_BOTTOM;

        private int _targetSiblingIndex = -1;
        private Image _character;
        private Tween _characterTween;
        private TutorialBubble _bubble;
        private bool _isHiding;

        public GUIHelpTutorial(int levelId) : base(levelId)
        {
        }

        protected override void Init()
        {
            _locale = Localization.Instance.locale.tutorial;

            PrepareTargets();
            ShowTooltips();

            if (_targetButton != null)
            {
                utility.WaitForButtonClick(_targetButton, OnButtonClick);
            }
            else
            {
                utility.WaitForAnyClick(OnUserClick);
            }
        }

        /// <summary>
        /// Subclasses set the targets and texts first, then call this: the screen is dimmed but
        /// for a cut-out around the arrow target, which takes the clicks, and the targets are put
        /// above the dimming.
        /// </summary>
        protected virtual void PrepareTargets()
        {
            utility.HighlightUiElement(_arrowTarget, HIGHLIGHT_MULTIPLIER);
            PlaceTargetsOnTopLayer();
        }

        protected virtual void PlaceTargetsOnTopLayer()
        {
            Transform target = _targetButton.transform;
            _targetDefaultParent = target.parent;
            _targetSiblingIndex = target.GetSiblingIndex();
            utility.PlaceOnTopLayer(target);
        }

        protected virtual void ResetTargetsPlace()
        {
            if (_targetDefaultParent != null && _targetButton != null)
            {
                _targetButton.transform.SetParent(_targetDefaultParent, false);
                if (_targetSiblingIndex >= 0)
                {
                    _targetButton.transform.SetSiblingIndex(_targetSiblingIndex);
                }
            }
        }

        /// <summary>
        /// The bubble is placed while the character stands at its shown position; the character is
        /// then moved off screen and slides back in.
        /// </summary>
        protected override void ShowTooltips()
        {
            _character = utility.CreateCharacter(!_isCharacterOnLeft);
            RectTransform characterRect = _character.rectTransform;
            Vector2 shownPosition = _isCharacterOnLeft ? LEFT_CHARACTER_POSITION : RIGHT_CHARACTER_POSITION;
            characterRect.anchoredPosition = shownPosition;

            _bubble = utility.CreateBubbleAt(characterRect, _bubbleOffset, _bubbleDirection);
            _bubble.Load(_bubbleText);
            _animationsCounter++;

            characterRect.anchoredPosition = GetCharacterHiddenPosition(shownPosition);
            _characterTween = characterRect.DOAnchorPos(shownPosition, CHARACTER_ANIM_DURATION);
            _animationsCounter++;

            ShowArrow();
        }

        protected virtual void ShowArrow()
        {
            string direction = _isCharacterOnLeft ? GreenCurvedArrow.TO_RIGHT_TOP : GreenCurvedArrow.TO_LEFT_TOP;
            _arrow = utility.PointGreenCurvedArrowAt(_arrowTarget.GetComponent<RectTransform>(), Vector2.zero, direction);
            _animationsCounter++;
        }

        protected virtual void OnButtonClick()
        {
            SaveStep();
            HideTooltip();
        }

        /// <summary>
        /// Without a target button a click is not the one the step waits for, so it keeps waiting.
        /// </summary>
        protected virtual void OnUserClick()
        {
            utility.WaitForAnyClick(OnUserClick);
        }

        protected void HideTooltip()
        {
            if (_isHiding) return;
            _isHiding = true;

            if (_characterTween != null)
            {
                _characterTween.Kill();
            }

            RectTransform characterRect = _character.rectTransform;
            Vector2 hiddenPosition = GetCharacterHiddenPosition(_isCharacterOnLeft ? LEFT_CHARACTER_POSITION : RIGHT_CHARACTER_POSITION);
            _characterTween = characterRect.DOAnchorPos(hiddenPosition, CHARACTER_ANIM_DURATION);
            _characterTween.OnComplete(OnTooltipPartHidden);

            // Subscribed before Hide, because a HighlightArrow reports its hide at once.
            _bubble.OnHide += OnTooltipPartHidden;
            _bubble.Hide();

            if (_arrow != null)
            {
                _arrow.OnHide += OnTooltipPartHidden;
                _arrow.Hide();
            }
        }

        private void OnTooltipPartHidden()
        {
            _animationsCounter--;
            if (_animationsCounter <= 0)
            {
                Complete();
            }
        }

        private Vector2 GetCharacterHiddenPosition(Vector2 shownPosition)
        {
            float shift = _isCharacterOnLeft ? -CHARACTER_HIDDEN_SHIFT : CHARACTER_HIDDEN_SHIFT;
            return new Vector2(shownPosition.x + shift, shownPosition.y);
        }

        protected void SetupLeftCharDirection()
        {
            _isCharacterOnLeft = true;
            _bubbleDirection = TutorialBubble.FROM_LEFT_BOTTOM;
            _bubbleOffset = new Vector2(260f, 500f);
        }

        protected void SetupLeftTopCharDirection()
        {
            _isCharacterOnLeft = true;
            _bubbleDirection = TutorialBubble.FROM_LEFT_TOP;
            _bubbleOffset = new Vector2(260f, 800f);
        }

        protected void SetupRightCharDirection()
        {
            _isCharacterOnLeft = false;
            _bubbleDirection = TutorialBubble.FROM_RIGHT_TOP;
            _bubbleOffset = new Vector2(-260f, 800f);
        }

        protected override void Clear()
        {
            if (_characterTween != null)
            {
                _characterTween.Kill();
                _characterTween = null;
            }

            if (_character != null)
            {
                Object.Destroy(_character.gameObject);
            }

            if (_bubble != null)
            {
                _bubble.OnHide -= OnTooltipPartHidden;
                Object.Destroy(_bubble.gameObject);
            }

            if (_arrow != null)
            {
                _arrow.OnHide -= OnTooltipPartHidden;
                Object.Destroy(_arrow.gameObject);
            }

            _character = null;
            _bubble = null;
            _arrow = null;

            ResetTargetsPlace();
            base.Clear();
        }
    }
}
