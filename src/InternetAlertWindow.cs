using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player the connection failed; the callback runs once the window has closed.
/// </summary>
public class InternetAlertWindow : BaseWindow
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _description;
	[SerializeField] private Button _okBtn;
	[SerializeField] private Text _okBtnText;
	[SerializeField] private BaseButton _closeBtn;

	/// <summary>
	/// options[0]: Action run after closing, may be null.
	/// </summary>
	public override void Load(params object[] options)
	{
		base.Load();

		Action closeCallback = (Action)options[0];
		if (closeCallback != null)
		{
			OnCloseDone += closeCallback;
		}

		LocaleLibrary.UILocale.AlertsLocale alerts = Localization.Instance.locale.UI.alerts;
		_title.text = alerts.internetProblems.title;
		_description.text = alerts.internetProblems.onLoadDescription;
		_okBtnText.text = alerts.ok;

		_okBtn.onClick.AddListener(Close);
		_closeBtn.AddListener(Close);
	}
}
