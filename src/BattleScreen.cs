/*
 * Runs a screen where the player picks one of two contestants. Open gets the current battle from
 * the player's battle controller, loads both contestants and sets up a slider that scales a mask
 * over one image. A like click stops listening for the battle ending and sends the chosen index to
 * the controller. If a result comes back, the result window is shown, the result is logged and a
 * guess or miss sound plays. Every path out of Open raises OnClosed. Start runs Init once and then
 * hides the object, so Open relies on Init having already set _battleController.
 */
using System;
using _GarmeRel.Scripts.Player;
using _GarmeRel.Scripts.Player.Instadesign.Battles;
using UnityEngine;
using UnityEngine.UI;


public class BattleScreen : MonoBehaviour {
    
    /// <summary>
    /// Floor for the mask's x scale, so the inverse scale 1/maskScaleX stays finite. At slider
    /// value 0 the mask scale is 0.0001 and the image scale is 10000.
    /// </summary>
    const float SLIDER_MIN_VALUE = 0.0001f;
    /// <summary>
    /// Mask width/height at or above which CommitAspectRatio uses the width-controlled layout.
    /// </summary>
    const float NORMAL_RATIO = 1.7808696f;
    const float START_SLIDER_VALUE = 0.5f;
    
    public event Action OnClosed;
    
    [SerializeField] AspectRatioFitter _leftContenstantRatioFitter;
    [SerializeField] RectTransform _maskTransform;
    [SerializeField] RectTransform _maskedImageTransform;

    [SerializeField] Text _title;
    
    [SerializeField] ContenstantArea _leftContestant;
    [SerializeField] ContenstantArea _rightContestant; 
    [SerializeField] SliderArea _sliderArea;

    PlayerBattleController _battleController;
    BattleData _currentBattleData;
    
    /// <summary>
    /// Set by CommitAspectRatio and read by OnSliderChange to decide whether the masked image gets
    /// a horizontal offset.
    /// </summary>
    bool _heightMode = true;

    void Start() {
        Init();
        gameObject.SetActive(false);
    }

    // PUBLIC
    
    public void Open()
    {
        _currentBattleData = _battleController.GetCurrentBattle();
        // With no battle the screen hides and closes without subscribing to anything, so Clear is
        // not needed here.
        if (_currentBattleData == null) {
            gameObject.SetActive(false);
            DispatchClosed();
            return;
        }
        // This subscription is removed either when the battle ends or when the player clicks like.
        _battleController.OnBattleEnded += OnBattleEnded;
        _leftContestant.Load(_currentBattleData.User1);
        _rightContestant.Load(_currentBattleData.User2);
        _leftContestant.OnLikeClicked += OnLikeButtonClicked;
        _rightContestant.OnLikeClicked += OnLikeButtonClicked;

        // Setting the slider can fire HideSliderTF, so ShowTF must come after it. OnSliderChange
        // is also called directly because assigning the same value does not raise onValueChanged.
        _sliderArea.slider.value = START_SLIDER_VALUE;
        // Must run before OnSliderChange, which reads the _heightMode value set here.
        CommitAspectRatio();
        OnSliderChange(_sliderArea.slider.value);
        _sliderArea.ShowTF();
        
        TutorialManager.Instance.SaveBattleStep();
        
        
    }
    

    // PRIVATE

    void Init() {
        // Any change to the slider value also hides the slider's hint text.
        _sliderArea.slider.onValueChanged.AddListener(OnSliderChange);
        _sliderArea.slider.onValueChanged.AddListener(HideSliderTF);
        _sliderArea.Init ();
        _title.text = Localization.Instance.locale.UI.design.battle.guessBest;
        _battleController = _GarmeRel.Scripts.Player.Player.Instance.Battles;
    }

    void HideSliderTF(float sliderValue) {
        _sliderArea.HideTF();
    }

    void CommitAspectRatio() {
        // A 1920x1080 mask gives about 1.7778, which is below NORMAL_RATIO, so height mode is
        // chosen.
        float ratio = _maskTransform.rect.width/_maskTransform.rect.height;
        
        if (ratio >= NORMAL_RATIO) {
            _heightMode = false;
            _maskedImageTransform.anchorMin = new Vector2(0, 0.5f);
            _maskedImageTransform.anchorMax = new Vector2(1, 0.5f);
            _maskedImageTransform.pivot = new Vector2(0, 0.5f);
            _leftContenstantRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;

        }
        else {
            _heightMode = true;
            _maskedImageTransform.anchorMin = new Vector2(0, 0);
            _maskedImageTransform.anchorMax = new Vector2(1, 1);
            _maskedImageTransform.pivot = new Vector2(0.5f, 0.5f);
            _leftContenstantRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;

            // In height mode the y position and height delta are reset, so the stretched anchors
            // fill the mask vertically.
            _maskedImageTransform.localPosition = new Vector2(_maskedImageTransform.localPosition.x, 0);
            _maskedImageTransform.sizeDelta = new Vector2(_maskedImageTransform.sizeDelta.x, 0);
        }
    }
    
    void OnBattleEnded(BattleData endedBattle)
    {
        _battleController.OnBattleEnded -= OnBattleEnded;
        Clear();
        DispatchClosed();
    }
    
    void OnLikeButtonClicked(BattleUserData userData) {
        _leftContestant.HideButton();
        _rightContestant.HideButton();
        // Unsubscribing stops a battle end that arrives while the choice is pending from closing
        // the screen a second time.
        _battleController.OnBattleEnded -= OnBattleEnded;
        _currentBattleData.SelectedIndex = userData.index;

        _battleController.ChooseBattlePlayer(_currentBattleData.SelectedIndex, OnLikeResultDone);
    }

    /// <summary>
    /// A null result skips the result window and closes the screen directly.
    /// </summary>
    void OnLikeResultDone(BattleResultData battleResult = null) {
        if (battleResult != null)
        {
            WindowsManager.Instance.ShowBattleResultWindow(_currentBattleData, battleResult, OnResultWindowDone);
            LogManager.Instance.Table.AddBattleResult(_currentBattleData, battleResult);
            AudioManager.Instance.PlaySound(_currentBattleData.SelectedIndex == battleResult.WinPlayerIndex ? "UI/guess_insta" : "UI/non_guess_insta");
        }
        else
        {
            OnResultWindowDone();
        }
    }

    void OnResultWindowDone() {
        Clear();
        DispatchClosed();
    }

    void Clear() {
        _leftContestant.OnLikeClicked -= OnLikeButtonClicked;
        _rightContestant.OnLikeClicked -= OnLikeButtonClicked;
        _leftContestant.Clear();
        _rightContestant.Clear();
        // The slider is reset so the next Open starts from the same state.
        _sliderArea.slider.value = START_SLIDER_VALUE;
    }

    void DispatchClosed() {
        OnClosed?.Invoke();
    }

    void OnSliderChange(float value) {
        float maskScaleX = Math.Max (value, SLIDER_MIN_VALUE);

        _maskTransform.localScale = new Vector3(maskScaleX, 1);
        _maskedImageTransform.localScale = new Vector3(1 / maskScaleX, 1);
        
        

        if (_heightMode) {
            // rect.width ignores localScale. With a mask width of 800 and a slider value of 0.5,
            // the image scale is 2 and the x position is 0.5 × 800 × 2 = 800.
            float newMaskedImagePos = 0.5f * _maskTransform.rect.width * _maskedImageTransform.localScale.x;
            _maskedImageTransform.localPosition = new Vector2(newMaskedImagePos, 0);
        }
        else {
            _maskedImageTransform.localPosition = new Vector2(0, 0);
        }
    }
}
