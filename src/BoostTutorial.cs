using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using _GarmeRel.Scripts.Tutorial;

/// <summary>
/// Level step for a cell boost: only _cell takes input, it is cut out of the dimming and pointed
/// at, and the boost alert is free. When the alert for _boost shows, the arrow moves to its OK
/// button; the step completes with that OK (a buff ends no turn). Subclasses set _cell and _boost
/// before calling base.Init().
/// </summary>
public class BoostTutorial : TutorialStep
{
    private static readonly Vector2 CHARACTER_POSITION = new Vector2(150f, 0f);
    private static readonly Vector2 BUBBLE_OFFSET = new Vector2(260f, 800f);

    protected Cell _cell;
    protected BoostLibItem _boost;

    private readonly TutorialLibItem _tutorial;

    private BoostAlertPanel _boostAlertPanel;
    private Sequence _brickPulse;
    private UiPointerController _pointer;
    private Image _character;
    private TutorialBubble _bubble;
    private bool _isWaitingForBoost;

    public BoostTutorial(TutorialLibItem tutorial, int levelId) : base(levelId)
    {
        _tutorial = tutorial;
    }

    protected override void Init()
    {
        TutorialUtility.AllowCellsOnlyInteraction(new List<Cell> { _cell });

        _boostAlertPanel = LevelScreen.Instance.boostConfirm;
        _boostAlertPanel.LockByTutorial();

        ShowTooltips();

        _isWaitingForBoost = true;
        LevelScreen.OnBoostReadyToUse += OnBoostReadyToUse;
    }

    protected override void ShowTooltips()
    {
        utility.HighlightCell(_cell.row, _cell.col);
        _brickPulse = utility.PulseBrick(_cell.row, _cell.col);
        _pointer = utility.PointArrowToCell(_cell, ObjectSide.Top);

        _character = utility.CreateCharacter();
        _character.rectTransform.anchoredPosition = CHARACTER_POSITION;
        _bubble = utility.CreateBubbleAt(_character.rectTransform, BUBBLE_OFFSET, TutorialBubble.FROM_LEFT_TOP);
        _bubble.Load(_tutorial.text);
    }

    private void OnBoostReadyToUse(BoostLibItem boost)
    {
        if (!_isWaitingForBoost || boost.id != _boost.id)
        {
            return;
        }

        _isWaitingForBoost = false;
        LevelScreen.OnBoostReadyToUse -= OnBoostReadyToUse;

        DestroyPointer();
        Button okButton = _boostAlertPanel.OkBtn;
        _pointer = utility.PointArrowToUiElement(okButton.gameObject, ObjectSide.Top);
        utility.WaitForButtonClick(okButton, OnBoostConfirmed);
    }

    private void OnBoostConfirmed()
    {
        DestroyPointer();
        Complete();
    }

    private void DestroyPointer()
    {
        if (_pointer != null)
        {
            Object.Destroy(_pointer.gameObject);
        }

        _pointer = null;
    }

    protected override void Clear()
    {
        LevelScreen.OnBoostReadyToUse -= OnBoostReadyToUse;

        // The panel is gone when the level scene closed first.
        if (_boostAlertPanel != null)
        {
            _boostAlertPanel.UnlockByTutorial();
        }

        if (_brickPulse != null)
        {
            _brickPulse.Kill();
        }

        DestroyPointer();

        if (_bubble != null)
        {
            Object.Destroy(_bubble.gameObject);
        }

        if (_character != null)
        {
            Object.Destroy(_character.gameObject);
        }

        TutorialUtility.AllowAllCellsInteraction();
        base.Clear();
    }
}
