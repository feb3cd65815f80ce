/*
 * The main settings window: it localizes its labels, shows the player's name and id, ties the
 * music and sound switches to the stored settings, and opens the rename, Facebook alert, support
 * and language windows. The music and sound toggles read the stored flag, write its opposite,
 * animate the switch and update AudioManager. Choosing a language is relayed: the button opens a
 * LocaleSettingsWindow, subscribes to its OnLocaleSelected and OnCloseDone, sends the chosen code
 * on through this window's own OnLocaleSelected, and unsubscribes once the child window has
 * finished closing.
 */
using System;
using static LocaleLibrary;
using static LocaleLibrary.UILocale;
using Garmerel.Native.Crossplatform;
using UnityEngine;
using UnityEngine.UI;

public class MainSettingsWindow : BaseWindow
{
    /// <summary>
    /// Raised with the language code picked in the child locale window; this window does not apply
    /// the locale itself.
    /// </summary>
    public event Action<string> OnLocaleSelected;

    [Header("TEXT")]
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _musicTitle;
    [SerializeField]
    private Text _musicOn;
    [SerializeField]
    private Text _musicOff;
    [SerializeField]
    private Text _soundTitle;
    [SerializeField]
    private Text _soundOn;
    [SerializeField]
    private Text _soundOff;
    [SerializeField]
    private Text _languageTitle;
    [SerializeField]
    private Text _language;
    [SerializeField]
    private Text _playerNameTitle;
    [SerializeField]
    private Text _playerNameText;
    [SerializeField]
    private Text _loginTitle;
    [SerializeField]
    private Text _loginBtnText;
    [SerializeField]
    private Text _supportTitle;
    [SerializeField]
    private Text _supportBtnText;
    [SerializeField]
    private Text _idText;

    [Header("BUTTONS")]
    [SerializeField]
    private SwitchController _musicSwitch;
    [SerializeField]
    private SwitchController _soundSwitch;
    [SerializeField]
    private BaseButton _languageBtn;
    [SerializeField]
    private Button _playerNameBtn;
    [SerializeField]
    private BaseButton _authorizeBtn;
    [SerializeField]
    private BaseButton _supportBtn;
    [SerializeField]
    private BaseButton _closeBtn;

    private LocaleSettingsWindow _localeSettingsWindow;

    protected override void Start()
    {
        base.Start();

        SetLocale();
        SetPlayerNameText();

        _idText.text = Main.Instance.player.id.ToString();

        // Switches are loaded here and again in OnEnable; Unity calls OnEnable before Start, so on
        // the first show they are loaded twice.
        _musicSwitch.Load(SettingsManager.IsMusicEnable(), () => { SwitchMusic(); });
        _soundSwitch.Load(SettingsManager.IsSoundEnable(), () => { SwitchSound(); });

        _languageBtn.AddListener(OnLanguageBtnClick);

        _playerNameBtn.onClick.AddListener(() =>
        {
            // SetPlayerNameText is passed as the callback, so the name label refreshes after the
            // rename window saves and closes.
            WindowsManager.Instance.ShowPlayerRenameWindow(SetPlayerNameText);
        });

        _authorizeBtn.AddListener(() =>
        {
            WindowsManager.Instance.ShowBoardAlertWindow(BoardAlertWindow.Type.Facebook);
        });

        _supportBtn.AddListener(() =>
        {
            Action noInternetCallback = () =>
            {
                AlertsLocale.InternetProblemsLocale locale = Localization.Instance.locale.UI.alerts.internetProblems;
                WindowsManager.Instance.ShowAlertWindow(locale.title, locale.supportDescription, null);
            };
            // The support web view opener and an alert showing the localized internet-problems
            // text are passed to DeviceInfo.CheckInternet as two callbacks.
            DeviceInfo.CheckInternet(PFSupportHelper.OpenSupportWebView, noInternetCallback);
        });

        _closeBtn.AddListener(() => { Close(); });
    }

    private void OnEnable()
    {
        // Reloading on each enable makes the switches show settings changed while this window was
        // inactive, for example from the in-level settings window.
        _musicSwitch.Load(SettingsManager.IsMusicEnable(), () => { SwitchMusic(); });
        _soundSwitch.Load(SettingsManager.IsSoundEnable(), () => { SwitchSound(); });
    }

    private void SetLocale()
    {
        SettingsLocale locale = Localization.Instance.locale.UI.settings;
        {
            _title.text = locale.title;
            _musicTitle.text = locale.music;
            _musicOn.text = locale.on;
            _musicOff.text = locale.off;
            _soundTitle.text = locale.sound;
            _soundOn.text = locale.on;
            _soundOff.text = locale.off;
            _languageTitle.text = locale.language;
            // The language label and icon come from LocaleManager; the icon sits on a child named
            // "Icon" under the language button, so renaming that child breaks this lookup.
            _language.text = LocaleManager.instance.GetLanguage(null);
            Sprite langIcon = Resources.Load<Sprite>(LocaleManager.instance.GetLanguagePic(null));
            _languageBtn.transform.Find("Icon").GetComponent<Image>().sprite = langIcon;
            _playerNameTitle.text = locale.playerName;
            _loginTitle.text = locale.login.title;
            _loginBtnText.text = locale.login.button;
            _supportTitle.text = locale.support.title;
            _supportBtnText.text = locale.support.button;
        }
    }

    private void SetPlayerNameText()
    {
        _playerNameText.text = Main.Instance.player.Name;
    }

    /// <summary>
    /// A stored true flag leads to storing false, an animated switch to off, and muted sounds; a
    /// stored false flag does the reverse.
    /// </summary>
    private void SwitchSound()
    {
        if (SettingsManager.IsSoundEnable())
        {
            SettingsManager.SetSound(false);

            _soundSwitch.GetComponent<SwitchController>().SetValue(false, showAnim: true);

            AudioManager.Instance.TurnOffSounds();
        }
        else
        {
            SettingsManager.SetSound(true);

            _soundSwitch.GetComponent<SwitchController>().SetValue(true, showAnim: true);

            AudioManager.Instance.TurnOnSounds();
        }
    }

    private void SwitchMusic()
    {
        if (SettingsManager.IsMusicEnable())
        {
            SettingsManager.SetMusic(false);

            _musicSwitch.GetComponent<SwitchController>().SetValue(false, showAnim: true);

            AudioManager.Instance.TurnOffMusic();
        }
        else
        {
            SettingsManager.SetMusic(true);

            _musicSwitch.GetComponent<SwitchController>().SetValue(true, showAnim: true);

            AudioManager.Instance.TurnOnMusic();
        }
    }

    private void OnLanguageBtnClick()
    {
        // Each click subscribes to the window that is returned; OnLocaleSettingsWindowClosed
        // removes both handlers.
        _localeSettingsWindow = WindowsManager.Instance.ShowLocaleSettingsWindow();
        {
            _localeSettingsWindow.OnLocaleSelected += DispatchLocaleSelected;
            _localeSettingsWindow.OnCloseDone += OnLocaleSettingsWindowClosed;
        }
    }

    private void OnLocaleSettingsWindowClosed()
    {
        // Removing the handlers once closing is done keeps a later open from sending one selection
        // twice if the same window instance comes back.
        _localeSettingsWindow.OnLocaleSelected -= DispatchLocaleSelected;
        _localeSettingsWindow.OnCloseDone -= OnLocaleSettingsWindowClosed;
        _localeSettingsWindow = null;
    }

    private void DispatchLocaleSelected(string langCode)
    {
        if (OnLocaleSelected != null)
        {
            OnLocaleSelected(langCode);
        }
    }
}
