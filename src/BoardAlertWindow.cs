using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Notice board: "content coming soon", or the Facebook sign-in offer whose button starts the
/// login and closes the board when the login has answered.
/// </summary>
public class BoardAlertWindow : BaseWindow
{
	public enum Type
	{
		NoContent,
		Facebook
	}

	[SerializeField] private Text _title;
	[SerializeField] private Text _description;
	[SerializeField] private Button _okBtn;
	[SerializeField] private Text _okBtnText;
	[SerializeField] private BaseButton _closeBtn;

	/// <summary>
	/// options[0]: the Type.
	/// </summary>
	public override void Load(params object[] options)
	{
		base.Load();

		LocaleLibrary.UILocale locale = Localization.Instance.locale.UI;

		switch ((Type)options[0])
		{
			case Type.Facebook:
				_title.text = locale.settings.login.title;
				_description.text = locale.instadesign.autorizeTitle;
				_okBtnText.text = locale.settings.login.button;
				_okBtn.onClick.AddListener(() => FacebookManager.Instance.LogInWithPublishPermissions(Close, Close));
				break;

			default:
				_title.text = locale.alerts.soon.title;
				_description.text = locale.alerts.soon.description;
				_okBtnText.text = locale.alerts.ok;
				_okBtn.onClick.AddListener(Close);
				break;
		}

		_closeBtn.AddListener(Close);
	}
}
