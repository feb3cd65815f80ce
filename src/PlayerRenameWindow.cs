/*
 * A window for renaming the player. Load takes a callback from options[0] and fills the field with
 * the current name, and Start limits the field to 20 characters and filters each typed character.
 * When editing ends, the text is validated against the initial name, saved only if it changed, and
 * the window closes before the callback runs.
 */
using System;
using DG.Tweening;
using static LocaleLibrary.UILocale;
using UnityEngine;
using UnityEngine.UI;

public class PlayerRenameWindow : BaseWindow
{
    [SerializeField]
    private InputField _inputField;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _description;
    [SerializeField]
    private TouchAreaButton _closeButton;

    private Action _callback;
    private string _initialName;

    protected override void Start()
    {
        base.Start();

        _inputField.characterLimit = 20;

        _inputField.onValidateInput += ValidateInputChar;
        _inputField.Select();

        _inputField.onEndEdit.AddListener(onEndEdit);
    }

    private char ValidateInputChar(string text, int charIndex, char addedChar)
    {
        return InputValidator.GetValidForUserName(addedChar);
    }

    public override void Load(params object[] options)
    {
        base.Load();

        // options[0] must be an Action or null; any other value makes the cast throw.
        _callback = (Action)options[0];

        // Initialize localization
        SettingsLocale.PlayerRenameLocale locale = Localization.Instance.locale.UI.settings.playerRename;

        _title.text = locale.title;
        _description.text = locale.description;

        _inputField.text = _initialName = Main.Instance.player.Name;
    }

    private void onEndEdit(string arg0)
    {
        // The validator also gets the initial name; a result equal to that name means nothing is
        // saved.
        _inputField.text = InputValidator.GetValidInputString(_inputField.text, _initialName);

        if (_inputField.text != _initialName)
        {
            Main.Instance.player.SaveName(_inputField.text);
        }

        Close();

        if (_callback != null)
        {
            _callback.Invoke();
        }
    }
}
