/*
 * Runs a self-contained swipe tutorial that derives from TutorialStep rather than GUIHelpTutorial.
 * Init creates a character off-screen and tweens it in; when that tween ends, ShowTooltips adds a
 * bubble and an arrow at the swipe target. A coroutine on MainBehavior then waits two real-time
 * seconds and hides the bubble, the arrow and the character together. A shared counter waits for
 * all three to finish before a swipe pointer is shown. The next click destroys everything, turns
 * off UI restriction, saves the step through TutorialManager and completes it.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using _GarmeRel.Scripts.Tutorial;

    public class CameraViewTutorial : TutorialStep
    {
        private const float CHARACTER_ANIM_DURATION = .2f;
        /// <summary>
        /// The wait uses WaitForSecondsRealtime, so the two seconds pass even when Time.timeScale
        /// is zero.
        /// </summary>
        private const float TOOLTIPS_SHOW_TIME = 2f;

        private GameObject _character;
        private RectTransform _characterRectTransform;
        private Tween _characterTween;
        private TutorialBubble _bubble;
        private Coroutine _currentShowingCoroutine;
        private GreenCurvedArrow _arrow;

        private GameObject _swipeTarget; 
        private UiPointerController _swipePointer;

        private int _animationsCount;

        /// <summary>
        /// The same off-screen spot is used both as the starting point and as the exit target of
        /// the character tween.
        /// </summary>
        private Vector2 _charHiddenPosition = new Vector2(-400, 0);

        public CameraViewTutorial(int levelId) : base(levelId)
        {
        }

        protected override void Init()
        {
            Image charImage = utility.CreateCharacter(false);
            _character = charImage.gameObject;
            _characterRectTransform = charImage.rectTransform;
            _characterRectTransform.anchoredPosition = _charHiddenPosition;

            Vector2 charTargetPosition = new Vector2(150, 0);
            TweenCharacter(charTargetPosition, ShowTooltips);
            // onComplete is cleared here, and the step ends by calling Complete itself from
            // HideTooltips.
            onComplete = null;
        }

        private void TweenCharacter(Vector2 charTargetPosition, System.Action onComplete)
        {
            // Killing the running tween first stops the entry and exit tweens from both driving
            // anchoredPosition at the same time.
            if (_characterTween != null)
            {
                _characterTween.Kill();
            }

            _characterTween = _characterRectTransform.DOAnchorPos(charTargetPosition, CHARACTER_ANIM_DURATION);
            // The callback is called without a null check, so callers must always pass one.
            _characterTween.OnComplete(() => { onComplete(); });
        }

        protected override void ShowTooltips()
        {
            _bubble = utility.CreateBubbleAt(_characterRectTransform, new Vector2(260, 800), TutorialBubble.FROM_LEFT_TOP);
            _bubble.Load(Localization.Instance.locale.tutorial.text28);

            _swipeTarget = HouseEditorSceneManager.instance.GetSwipeTargetForTutorial(); 
            _arrow = utility.PointGreenCurvedArrowAt(_swipeTarget.GetComponent<RectTransform>(), new Vector2(-75f, 125f), GreenCurvedArrow.TO_RIGHT_TOP, 0f);
            // The coroutine is hosted on MainBehavior.Instance, and its handle is kept in
            // _currentShowingCoroutine.
            _currentShowingCoroutine = MainBehavior.Instance.StartCoroutine(ShowingTooltips());
        }

        private IEnumerator ShowingTooltips()
        {
            yield return new WaitForSecondsRealtime(TOOLTIPS_SHOW_TIME);
            // The count of 3 stands for the bubble hide, the arrow hide and the character exit
            // tween, each of which calls OnTooltipHide once.
            _animationsCount = 3;
            _bubble.Hide();
            _bubble.OnHide += OnTooltipHide;
            _arrow.Hide();
            _arrow.OnHide += OnTooltipHide;
            TweenCharacter(_charHiddenPosition, OnTooltipHide);
        }

        private void OnTooltipHide()
        {
            // Worked through: the bubble finishes and the count goes 3 to 2, the arrow goes 2 to
            // 1, and the tween goes 1 to 0, which shows the pointer. Only the last of the three,
            // in any order, gets there.
            _animationsCount--;
            if (_animationsCount == 0)
            {
                // Unsubscribing stops any later hide events on the bubble or arrow from pushing
                // the counter below zero.
                _bubble.OnHide -= OnTooltipHide;
                _arrow.OnHide -= OnTooltipHide;
                ShowPointer();
            }
        }

        private void ShowPointer()
        {
            _swipePointer = utility.PointSwipeToUiElement(_swipeTarget, ObjectSide.Top, ObjectFlipMode.Right, ObjectPositionMode.Close);
            // The pointer is moved to the target's local position plus (75, 125), replacing the
            // placement chosen by PointSwipeToUiElement.
            _swipePointer.transform.localPosition = _swipeTarget.transform.localPosition + new Vector3(75f, 125f, 0f);
            utility.WaitForAnyClick(HideTooltips);
        }

        /// <summary>
        /// Each object is destroyed only if it still exists, and every field is nulled so no stale
        /// reference outlives the step. After that, restriction is turned off, the step is saved
        /// and it is completed, in that order.
        /// </summary>
        private void HideTooltips()
        {
            if (_bubble != null && _bubble.gameObject != null)
            {
                Object.Destroy(_bubble.gameObject);
            }

            _bubble = null;

            if (_arrow != null && _arrow.gameObject != null)
            {
                Object.Destroy(_arrow.gameObject);
            }

            _arrow = null;

            if (_swipePointer != null && _swipePointer.gameObject != null)
            {
               Object.Destroy(_swipePointer.gameObject);
            }

            _swipePointer = null;

            if (_characterTween != null)
            {
                _characterTween.Kill();
            }

            _characterTween = null;
            _characterRectTransform = null;

            if (_character != null && _character.gameObject != null)
            {
               Object.Destroy(_character.gameObject);
            }

            _character = null;

            TutorialUILockController.Instance.DisableRestrictionMode();
            SaveStep();
            Complete();
        }

        /// <summary>
        /// This step, unlike the GUIHelpTutorial steps shown, really saves its progress through
        /// TutorialManager.
        /// </summary>
        protected override void SaveStep()
        {
            TutorialManager.Instance.SaveStep(this);
        }
    }
