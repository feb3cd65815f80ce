/*
 * An in-level settings window that localizes its labels, ties the music and sound switches to the
 * stored settings, and offers close and exit-level buttons. Start runs base.Start first, then
 * fills the texts, then loads each switch with the current stored flag and a toggle callback. A
 * toggle reads the stored flag, writes its opposite, animates the switch and turns the matching
 * audio on or off in AudioManager, so the setting, the switch and the audio change together. Exit
 * closes the window before asking LevelRoundFlow to leave the level.
 */
using static LocaleLibrary;
using static LocaleLibrary.UILocale;
using UnityEngine;
using UnityEngine.UI;

public class LevelSettingsWindow : BaseWindow
{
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
    private Text _exitButtonText;

    [Header("BUTTONS")]
    [SerializeField]
    private SwitchController _musicSwitch;
    [SerializeField]
    private SwitchController _soundSwitch;
    [SerializeField]
    private BaseButton _closeBtn;
    [SerializeField]
    private Button _exitButton;

    protected override void Start()
    {
        base.Start();

        SetLocale();

        // Switches start from the stored flags, and each click callback reads the flag again when
        // it runs instead of using a value captured here.
        _musicSwitch.Load(SettingsManager.IsMusicEnable(), () => { SwitchMusic(); });
        _soundSwitch.Load(SettingsManager.IsSoundEnable(), () => { SwitchSound(); });

        _closeBtn.AddListener(() => { Close(); });

        _exitButton.onClick.AddListener(() =>
        {
        // Close runs before TryExitLevel, so the window starts closing whatever the level flow
        // then does with the request.
        Close();
        LevelRoundFlow.Instance.TryExitLevel();
        });
    }

    private void SetLocale()
    {
        var locale = Localization.Instance.locale.UI.settings;
        {
            _title.text = locale.title;
            _musicTitle.text = locale.music;
            _musicOn.text = locale.on;
            _musicOff.text = locale.off;
            _soundTitle.text = locale.sound;
            _soundOn.text = locale.on;
            _soundOff.text = locale.off;
            _exitButtonText.text = locale.exit;
        }
    }

    private void SwitchSound()
    {
        // The direction comes from the stored setting, not from the switch's look: stored true
        // leads to storing false, an animated switch to off, and muted sounds.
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

    /// <summary>
    /// Same read, flip, store and apply sequence as SwitchSound, for music.
    /// </summary>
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
}
