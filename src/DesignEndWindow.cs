/*
 * Runs the final step of a house design: it renders photos of the house, previews them in a
 * carousel, lets the player name the design and sends the name and photos to the server. Load
 * reads a DesignFinalizer and two callbacks, fills the name from the house library and sets
 * localized texts; once the show animation ends, rendering starts, and when photos arrive the
 * carousel is loaded and buttons are wired unless manual closing is restricted. Close is refused
 * while rendering or a request is running, and send errors open an alert whose OK retries. On
 * close completion the confirm callback runs if the design was created, otherwise the close
 * callback, and the carousel, previews and finalizer are released.
 */
using System.Collections.Generic;
using _GarmeRel.Scripts.Server.Requests;
using UnityEngine;
using UnityEngine.UI;


public class DesignEndWindow : BaseWindow
{
    [SerializeField] private InputField _nameInputTF = null;
    [SerializeField] private RectTransform _screenShotsContainer = null;
    [SerializeField] private Button _endBtn = null;
    [SerializeField] private Text _endBtnText = null;
    [SerializeField] private Text _title = null;
    [SerializeField] private BaseButton _closeBtn = null;
    [SerializeField] private Text _alertText = null;
    [SerializeField] private Text _alertTitle = null;
    [SerializeField] private Button _declineButton = null;
    [SerializeField] private Text _declineButtonText = null;
    [SerializeField] private Text _takingPhotosText = null;

    private CarouselControl _carousel = null;
    private DesignFinalizer _designFinalizer = null;
    private Texture2D[] _previews = null;
    private List<byte[]> _photosBytes = null;

    private System.Action _closeCallback = null;
    private System.Action _confirmCallback = null;

    private string _houseName;
    private string _defaultHouseName;

    private bool _hasRequestInProgress;
    private bool _renderingInProgress = false;
    private bool _isDesignCreated = false;

    private bool _isAlertInProcess = false;
    private bool _allowedToCloseManually = true;

    #region Properties
    
    public GameObject NameInputGO { get { return _nameInputTF.gameObject; } }
    public GameObject ApplyButtonGO { get { return _endBtn.gameObject; } }
    public GameObject DeclineButtonGO { get { return _declineButton.gameObject; } }
    public RectTransform CarouselTarget { get { return _carousel.Parent; } }

    #endregion

    public override void Load(params object[] options)
    {
        base.Load(options);

        _designFinalizer = (DesignFinalizer)options[0];
        _closeCallback = (System.Action)options[1];
        _confirmCallback = (System.Action)options[2];

        HouseLibItem houseItem = HouseLibrary.Instance.GetItem(Main.Instance.player.GetHouse().id);
        _houseName = _defaultHouseName = houseItem.title;
        _nameInputTF.text = _houseName;
        // Every typed character is also passed through ValidateInputChar, which returns
        // InputValidator's replacement for it.
        _nameInputTF.characterLimit = 20;
        _nameInputTF.onValidateInput += ValidateInputChar;
        _nameInputTF.onEndEdit.AddListener(OnNameEditDone);

        _carousel = new CarouselControl(_screenShotsContainer);

        _title.text = Localization.Instance.locale.UI.design.finish.title;
        _endBtnText.text = Localization.Instance.locale.UI.design.finish.button;
        _alertText.text = Localization.Instance.locale.UI.design.finish.alertText;
        _alertTitle.text = Localization.Instance.locale.UI.design.finish.alertTitle;
        _declineButtonText.text = Localization.Instance.locale.UI.design.finish.declineButtonText;
        _takingPhotosText.text = Localization.Instance.locale.UI.design.finish.takingPhotosText;

        _takingPhotosText.enabled = true;
    }

    /// <summary>
    /// Removes the three delegates AttachListeners adds; while this holds, CheckIfClickedOutside
    /// also returns false.
    /// </summary>
    public void RestrictManualClose()
    {
        _allowedToCloseManually = false;
        _closeBtn.RemoveListener(Close);
        _endBtn.onClick.RemoveListener(OnEndButtonClick);
        _declineButton.onClick.RemoveListener(Close);
    }

    public void AllowManualClose()
    {
        _allowedToCloseManually = true;
        AttachListeners();
    }

    /// <summary>
    /// Buttons get their listeners only here or in AllowManualClose, so before photos exist they do
    /// nothing unless manual close was re-allowed.
    /// </summary>
    private void OnPhotosCreated(List<Texture2D> previews, List<byte[]> photoByteses)
    {
        _renderingInProgress = false;
        _takingPhotosText.enabled = false;
        _previews = previews.ToArray();
        _photosBytes = photoByteses;
        _carousel.Load(_previews);
        if (_allowedToCloseManually)
        {
            AttachListeners();
        }
    }

    /// <summary>
    /// Listeners are added without checking for existing ones; RestrictManualClose removes these
    /// same three.
    /// </summary>
    private void AttachListeners()
    {
        _closeBtn.AddListener(Close);
        _endBtn.onClick.AddListener(OnEndButtonClick);
        _declineButton.onClick.AddListener(Close);
    }

    private char ValidateInputChar(string text, int charIndex, char addedChar)
    {
        return InputValidator.GetValidForDesignName(addedChar);
    }

    private void OnNameEditDone(string name)
    {
        // The field is rewritten only when the validated name differs from what the player typed.
        _houseName = InputValidator.GetValidInputString(name, _defaultHouseName);
        if (_houseName != name)
        {
            _nameInputTF.text = _houseName;
        }
    }

    private void OnEndButtonClick()
    {
        TryCreateInstadesign();
    }

    private void TryCreateInstadesign()
    {
        // Guards against repeated clicks and retries; the flag is cleared on error or on a
        // successful response.
        if (_hasRequestInProgress) return;
        _hasRequestInProgress = true;

        var house = Main.Instance.player.GetHouse();

        // Each retry sends the same photo bytes and preview textures captured in OnPhotosCreated.
        _GarmeRel.Scripts.Player.Player.Instance.Instadesign.CreateInstadesign(house.id, _houseName, _photosBytes, _previews, OnPhotosSendSuccess, OnPhotosSendError);
    }

    private void ClearPreviews()
    {
        if (_previews == null) return;
        foreach (var texture in _previews)
        {
            Destroy(texture);
        }
        _previews = null;
    }

    private void ClearFinalizer()
    {
        if (_designFinalizer != null && _renderingInProgress)
        {
            _designFinalizer.ClearPhotosCoroutine();
        }
        _designFinalizer = null;
    }

    private void OnPhotosSendError()
    {
        // Errors after closing or while an alert is already open are dropped, and in that case
        // _hasRequestInProgress stays set.
        if (_isClosed || _isAlertInProcess) return;

        Debug.LogError("[DesignEndWindow] Failed to send photos and finalize house!");
        _hasRequestInProgress = false;

        var internetProblemsData = Localization.Instance.locale.UI.alerts.internetProblems;

        _isAlertInProcess = true;
        WindowsManager.Instance.ShowAlertWindow(internetProblemsData.title, internetProblemsData.houseEndDescription,
            OnAlertDone);
    }

    private void OnAlertDone(bool isOkClicked)
    {
        _isAlertInProcess = false;
        if (!isOkClicked)
        {
            // Activating around Close lets base.Close take its animated branch and do its
            // bookkeeping; the object is then deactivated and completion is called directly
            // instead of waiting for the animator.
            gameObject.SetActive(true);
            Close();
            gameObject.SetActive(false);
            OnCloseAnimDone();
        }
        else
        {
            TryCreateInstadesign();
        }
    }

    private void OnPhotosSendSuccess(RequestInstadesignCreateResponse response)
    {
        // A response with a false status takes the same path as a transport error, so the player
        // sees the same retry alert.
        if (!response.status)
        {
            OnPhotosSendError();
            return;
        }
        // The flag must be cleared before Close, or the guard in Close would return early and the
        // window would stay open.
        _hasRequestInProgress = false;
        _isDesignCreated = true;
        Close();
    }

    public override void Close()
    {
        // Any one of these flags makes Close a no-op, including back-command and outside-click
        // closes.
        if (_hasRequestInProgress || _renderingInProgress || _isClosed)
            return;

        _carousel.Hide();
        base.Close();
    }

    protected override void OnShowAnimDone()
    {
        // The flag is set before rendering starts, so Close stays blocked until OnPhotosCreated
        // clears it.
        _renderingInProgress = true;
        _designFinalizer.MakePhotos(OnPhotosCreated);

        base.OnShowAnimDone();
    }

    protected override bool CheckIfClickedOutside()
    {
        return _allowedToCloseManually && base.CheckIfClickedOutside();
    }

    protected override void OnCloseAnimDone()
    {
        // The carousel is cleared first, so neither callback can reach its images.
        _carousel.Clear();
        _carousel = null;

        if (_isDesignCreated)
        {
            if (_confirmCallback != null)
            {
                _confirmCallback();
            }
        }
        else
        {
            if (_closeCallback != null)
            {
                _closeCallback();
            }
        }
        // Both callbacks are dropped so a second completion cannot run either one again.
        _confirmCallback = null;
        _closeCallback = null;

        // Does nothing if the window closes before any photos were created, because _previews is
        // still null then.
        ClearPreviews();

        // The finalizer's photo coroutine is stopped only if rendering had not finished; either
        // way the reference is released.
        ClearFinalizer();

        base.OnCloseAnimDone();
    }
}
