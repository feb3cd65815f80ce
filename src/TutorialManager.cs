using System;
using System.Collections;
using _GarmeRel.Scripts.Tutorial;
using UnityEngine;

/// <summary>
/// Runs the tutorial. The house editor steps come in a fixed order and the player's progress is
/// the number of steps passed (PlayerModel.SaveTutor / GetCompletedTutorCount); a HUD part stays
/// hidden until the step that introduces it is reached. A level that has a TutorialLibrary item
/// gets its level step each time it is played. Nothing runs while client.tutorialEnabled is off.
/// </summary>
public class TutorialManager
{
    private enum HouseStep
    {
        BuildPanel,
        ContinuePlay,
        CameraButton,
        CameraView,
        DesignEndButton,
        Instadesign,
        Battle,
        Done
    }

    /// <summary>
    /// The name saved for each passed step, in chain order. The instadesign step is a visit of the
    /// instadesign scene and has no step class.
    /// </summary>
    private static readonly string[] STEP_NAMES =
    {
        "BuildPanelTutorial",
        "ContinuePlayTutorial",
        "CameraButtonTutorial",
        "CameraViewTutorial",
        "DesignEndButtonTutorial",
        "Instadesign",
        "BattleButtonTutorial"
    };

    // TutorialLibItem ids of the level steps.
    private const int BOMB_COMBINATION_TUTORIAL_ID = 1;
    private const int LINE_COMBINATION_TUTORIAL_ID = 2;
    private const int COLOR_BOMB_COMBINATION_TUTORIAL_ID = 3;
    private const int SUPER_BOMB_TUTORIAL_ID = 4;

    private static TutorialManager _instance;

    public static TutorialManager Instance
    {
        get { return _instance ?? (_instance = new TutorialManager()); }
    }

    /// <summary>
    /// Set by the battle step so the battle panel shows before its own step is passed.
    /// </summary>
    public bool needShowBattlePanel;

    /// <summary>
    /// Raised by TryStartLevelTutor once the level step, if any, is on screen.
    /// </summary>
    public event Action OnTutorialTryDone;

    private TutorialStep _currentStep;
    private bool _isHouseEditorActive;
    private bool _isTryPending;

    public bool IsStepShowing
    {
        get { return _currentStep != null; }
    }

    private bool IsEnabled
    {
        get { return SettingsLibrary.Instance.client.tutorialEnabled; }
    }

    private HouseStep CurrentHouseStep
    {
        get { return (HouseStep)Mathf.Min(Main.Instance.player.GetCompletedTutorCount(), (int)HouseStep.Done); }
    }

    #region House editor

    public void OnHouseEditorGuiInitDone()
    {
        AbortCurrentStep();
        _isHouseEditorActive = true;

        // Opening the shop starts the build panel step; the play step removes this again.
        if (IsEnabled && CurrentHouseStep <= HouseStep.ContinuePlay)
        {
            HouseEditorSceneManager.instance.GetBuildPanelForTutorial().OnOpening += TryStartHouseEditorSceneTutor;
        }

        Main.Instance.player.OnDecorPurchased += OnDecorPurchased;
    }

    public void OnHouseEditorGuiClose()
    {
        _isHouseEditorActive = false;
        _isTryPending = false;

        HouseEditorSceneManager.instance.GetBuildPanelForTutorial().OnOpening -= TryStartHouseEditorSceneTutor;
        Main.Instance.player.OnDecorPurchased -= OnDecorPurchased;

        AbortCurrentStep();
    }

    /// <summary>
    /// Starts the current house editor step when the editor is in the state it needs; a step that
    /// points at the HUD waits for the main view. While a step is on screen the try is repeated
    /// when that step is done.
    /// </summary>
    public void TryStartHouseEditorSceneTutor()
    {
        if (!IsEnabled || !_isHouseEditorActive)
        {
            return;
        }

        if (IsStepShowing)
        {
            _isTryPending = true;
            return;
        }

        HouseEditorSceneManager sceneManager = HouseEditorSceneManager.instance;
        int levelId = Main.Instance.player.LastPlayedLevelId;

        switch (CurrentHouseStep)
        {
            case HouseStep.BuildPanel:
                if (sceneManager.GetBuildPanelForTutorial().IsOpened)
                {
                    StartHouseStep(new BuildPanelTutorial(levelId));
                }
                else if (IsMainViewShown())
                {
                    // The shop is opened for the player; its opening starts the step.
                    sceneManager.GoToMarket();
                }
                break;

            case HouseStep.ContinuePlay:
                if (IsMainViewShown() && Main.Instance.player.GetHouse().decorList.Count > 0)
                {
                    StartHouseStep(new ContinuePlayTutorial(levelId));
                }
                break;

            case HouseStep.CameraButton:
                if (IsMainViewShown())
                {
                    StartHouseStep(new CameraButtonTutorial(levelId));
                }
                break;

            case HouseStep.CameraView:
                if (sceneManager.IsCameraViewMode())
                {
                    StartHouseStep(new CameraViewTutorial(levelId));
                }
                break;

            case HouseStep.DesignEndButton:
                if (IsMainViewShown() && Main.Instance.houseProgressController.IsHouseComplete)
                {
                    StartHouseStep(new DesignEndButtonTutorial(levelId));
                }
                break;

            case HouseStep.Battle:
                if (IsMainViewShown())
                {
                    StartHouseStep(new BattleButtonTutorial(levelId));
                }
                break;
        }
    }

    /// <summary>
    /// Entering the photo view passes the camera button step and leads to the camera view step.
    /// </summary>
    public void CameraModeVisited()
    {
        if (CurrentHouseStep == HouseStep.CameraButton)
        {
            Save(HouseStep.CameraButton);
        }

        TryStartHouseEditorSceneTutor();
    }

    /// <summary>
    /// The HUD is up (main view) when the play button is shown, because every other editor mode
    /// hides it.
    /// </summary>
    private bool IsMainViewShown()
    {
        return HouseEditorSceneManager.instance.GetPlayButtonForTutorial().Interactable;
    }

    /// <summary>
    /// A purchase is committed before the editor returns to the main view, so the try waits one
    /// frame.
    /// </summary>
    private void OnDecorPurchased()
    {
        MainBehavior.Instance.StartCoroutine(TryStartHouseEditorSceneTutorNextFrame());
    }

    private IEnumerator TryStartHouseEditorSceneTutorNextFrame()
    {
        yield return null;
        TryStartHouseEditorSceneTutor();
    }

    private void StartHouseStep(TutorialStep step)
    {
        StartStep(step, TryStartHouseEditorSceneTutor);
    }

    public bool CanShowSoftPanel()
    {
        return IsStepReached(HouseStep.BuildPanel);
    }

    /// <summary>
    /// The first step opens the shop itself, so the shop button comes with the step after it.
    /// </summary>
    public bool CanShowMarketButton()
    {
        return IsStepReached(HouseStep.ContinuePlay);
    }

    public bool CanShowTaskButton()
    {
        return IsStepReached(HouseStep.ContinuePlay);
    }

    public bool CanShowHardPanel()
    {
        return IsStepReached(HouseStep.CameraButton);
    }

    public bool CanShowCameraButton()
    {
        return IsStepReached(HouseStep.CameraButton);
    }

    public bool CanShowInstadesignButton()
    {
        return IsStepReached(HouseStep.Instadesign);
    }

    public bool CanShowBattleButton()
    {
        return needShowBattlePanel || IsStepReached(HouseStep.Done);
    }

    /// <summary>
    /// The player panel counts likes, so it shows once the player has any.
    /// </summary>
    public bool CanShowPlayerPanel()
    {
        return _GarmeRel.Scripts.Player.Player.Instance.Likes.GetTotalLikesCount() > 0;
    }

    private bool IsStepReached(HouseStep step)
    {
        return !IsEnabled || CurrentHouseStep >= step;
    }

    #endregion

    #region Other scenes

    /// <summary>
    /// Visiting the instadesign scene passes the instadesign step.
    /// </summary>
    public void TryStartInstadesignTutor()
    {
        if (CurrentHouseStep == HouseStep.Instadesign)
        {
            Save(HouseStep.Instadesign);
        }
    }

    /// <summary>
    /// The battle step is passed when the battle screen opens; its step class saves nothing.
    /// </summary>
    public void SaveBattleStep()
    {
        if (CurrentHouseStep == HouseStep.Battle)
        {
            Save(HouseStep.Battle);
        }
    }

    /// <summary>
    /// Starts the level's step if the library has one for it, then reports the try as done so the
    /// level takes input again (a level step limits that input itself).
    /// </summary>
    public void TryStartLevelTutor(int levelId)
    {
        AbortCurrentStep();

        TutorialLibItem item = IsEnabled ? TutorialLibrary.Instance.GetItemByLevelID(levelId) : null;
        TutorialStep step = item != null ? CreateLevelStep(item, levelId) : null;
        if (step != null)
        {
            StartStep(step, null);
        }

        if (OnTutorialTryDone != null)
        {
            OnTutorialTryDone();
        }
    }

    private TutorialStep CreateLevelStep(TutorialLibItem item, int levelId)
    {
        switch (item.id)
        {
            case BOMB_COMBINATION_TUTORIAL_ID:
                return new BombBrickCombinationTutorial(item, levelId);
            case LINE_COMBINATION_TUTORIAL_ID:
                return new LineBrickCombinationTutorial(item, levelId);
            case COLOR_BOMB_COMBINATION_TUTORIAL_ID:
                return new ColorBombBrickCombinationTutorial(item, levelId);
            case SUPER_BOMB_TUTORIAL_ID:
                return new SuperBombTutorial(item, levelId);
        }

        Debug.LogWarningFormat("Tutorial {0} of level {1} has no step", item.id, levelId);
        return null;
    }

    #endregion

    #region Steps

    /// <summary>
    /// Saves a house editor step when it is the current one; other steps are not saved.
    /// </summary>
    public void SaveStep(TutorialStep step)
    {
        HouseStep current = CurrentHouseStep;
        if (current != HouseStep.Done && step.GetType().Name == STEP_NAMES[(int)current])
        {
            Save(current);
        }
    }

    public void OnStepDone(TutorialStep step)
    {
        if (_currentStep != step)
        {
            return;
        }

        _currentStep = null;

        if (_isTryPending)
        {
            _isTryPending = false;
            TryStartHouseEditorSceneTutor();
        }
    }

    private void StartStep(TutorialStep step, Action onComplete)
    {
        _currentStep = step;
        step.Start(onComplete);
    }

    private void AbortCurrentStep()
    {
        if (_currentStep != null)
        {
            _currentStep.Abort();
        }
    }

    private void Save(HouseStep step)
    {
        Main.Instance.player.SaveTutor(STEP_NAMES[(int)step]);
    }

    #endregion
}
