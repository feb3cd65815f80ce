using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message with a confirm and a cancel button; onDone gets true for confirm and false for cancel
/// or any other close, as the window starts to close and is still on the windows stack.
/// </summary>
public class AlertWindow : BaseWindow
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _description;
	[SerializeField] private Button _okBtn;
	[SerializeField] private Text _okBtnText;
	[SerializeField] private Button _cancelBtn;
	[SerializeField] private Text _cancelBtnText;
	[SerializeField] private BaseButton _closeBtn;

	private Action<bool> _onDone;
	private bool _isConfirmed;

	/// <summary>
	/// options: title, description, Action&lt;bool&gt; onDone (may be null).
	/// </summary>
	public override void Load(params object[] options)
	{
		base.Load();

		_title.text = (string)options[0];
		_description.text = (string)options[1];
		_onDone = (Action<bool>)options[2];

		LocaleLibrary.UILocale.AlertsLocale alerts = Localization.Instance.locale.UI.alerts;
		_okBtnText.text = alerts.ok;
		_cancelBtnText.text = alerts.cancel;

		_okBtn.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySound("UI/confirm", false, 0.05f);
			_isConfirmed = true;
			Close();
		});
		_cancelBtn.onClick.AddListener(Close);
		_closeBtn.AddListener(Close);
	}

	/// <summary>
	/// Answers before the window leaves the stack, so a listener of OnAllWindowsClose that the
	/// answer adds hears it go; a second Close does not answer again.
	/// </summary>
	public override void Close()
	{
		if (!_isClosed)
		{
			DispatchDone();
		}

		base.Close();
	}

	private void DispatchDone()
	{
		if (_onDone != null)
		{
			_onDone(_isConfirmed);
		}
	}
}
