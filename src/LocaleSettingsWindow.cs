/*
 * A language picker window that pages the available locales across a fixed set of serialized
 * buttons, four per page. Load builds a code and title list from SettingsLibrary, registers each
 * button's click once, hooks the pagination arrows and shows page 0. A click reports the button's
 * current code to SetSelectedLocale, which disables every button, raises OnLocaleSelected and
 * hides the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocaleSettingsWindow : BaseWindow
{
    private const int BUTTONS_PER_PAGE = 4;

    public event Action<string> OnLocaleSelected;

    [SerializeField]
    private Text _title;
    [SerializeField]
    private BaseButton _closeBtn;
    [SerializeField]
    private PaginationArea _pagination;
    [SerializeField]
    private LocaleButton[] _localeButtons;

    /// <summary>
    /// Zero-based page index, kept between 0 and the last page by the arrow handlers.
    /// </summary>
    private int _currentPageId;
    private string _selectedLocaleCode;
    private List<LocaleData> _localeDatas;

    public override void Load(params object[] options)
    {
        base.Load(options);

        _title.text = Localization.Instance.locale.UI.settings.language;
        _closeBtn.AddListener(Close);

        _localeDatas = new List<LocaleData>();
        foreach (string code in SettingsLibrary.Instance.locale.available)
        {
            var data = new LocaleData
            {
                code = code,
                title = LocaleManager.instance.GetLanguage(code)
            };

            _localeDatas.Add(data);
        }

        foreach (LocaleButton button in _localeButtons)
        {
            button.Init();
        }

        _pagination.leftButton.AddListener(OnLeftBtnClick);
        _pagination.rightButton.AddListener(OnRightBtnClick);

        ShowPage(0);
    }

    private void OnLeftBtnClick()
    {
        if (_currentPageId <= 0) return;

        ShowPage(_currentPageId - 1);
    }

    private void OnRightBtnClick()
    {
        // The last page index is (count - 1) / 4 by integer division: 9 locales give 2, so pages 0
        // to 2; 8 locales give 1.
        if (_currentPageId >= (_localeDatas.Count - 1) / BUTTONS_PER_PAGE) return;

        ShowPage(_currentPageId + 1);
    }

    private void ShowPage(int index)
    {
        _currentPageId = index;

        // One-based page of total, for example "1/3" for 9 locales; with no locales, (0 - 1) / 4
        // truncates to 0, so the label reads "1/1".
        _pagination.pageNumberTF.text = (_currentPageId + 1) + "/" + (1 + (_localeDatas.Count - 1) / BUTTONS_PER_PAGE);

        // The serialized button array needs at least BUTTONS_PER_PAGE entries.
        for (int i = 0; i < BUTTONS_PER_PAGE; i++)
        {
            LocaleButton button = _localeButtons[i];

            // The slot maps to a list index, for example page 1, slot 2 gives 6; slots past the
            // list end are hidden.
            int dataId = (_currentPageId * BUTTONS_PER_PAGE) + i;
            if (dataId < _localeDatas.Count)
            {
                button.button.gameObject.SetActive(true);

                LocaleData data = _localeDatas[dataId];
                button.langCode = data.code;
                button.language.text = data.title;
                button.icon.sprite = Resources.Load<Sprite>(LocaleManager.instance.GetLanguagePic(data.code));

                // Setting the handler to null before adding keeps exactly one handler per button
                // across page changes.
                button.OnLocaleSelect = null;
                button.OnLocaleSelect += SetSelectedLocale;
            }
            else
            {
                button.button.gameObject.SetActive(false);
            }
        }
    }

    public void SetSelectedLocale(string langCode)
    {
        _selectedLocaleCode = langCode;

        foreach (LocaleButton button in _localeButtons)
        {
            // Make them mute
            button.OnLocaleSelect = null;
            // Clearing handlers and disabling every button stops a second selection while the
            // window hides.
            button.button.Interactable = false;
        }

        DispatchLocaleChange();

        Hide();
    }

    private void DispatchLocaleChange()
    {
        if (OnLocaleSelected != null)
        {
            OnLocaleSelected(_selectedLocaleCode);
        }
    }

    [Serializable]
    private class LocaleButton
    {
        public Action<string> OnLocaleSelect;

        public string langCode;
        public Text language;
        public Image icon;
        public BaseLineButton button;

        public void Init()
        {
            button.AddListener(OnBtnClick);
        }

        public void OnBtnClick()
        {
            if (OnLocaleSelect != null)
            {
                OnLocaleSelect(langCode);
            }
        }
    }

    [Serializable]
    private class PaginationArea
    {
        public BaseButton leftButton;
        public BaseButton rightButton;

        public Text pageNumberTF;
    }

    private class LocaleData
    {
        public string code;
        public string title;
    }
}
