/*
 * Shows a localized alert with an OK button and a close button. Load takes close, confirm and
 * cancel callbacks in options, and the pressed button subscribes its callback to OnCloseDone and
 * then calls Close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SoftAlertWindow : BaseWindow
{
	[SerializeField]
	private Text _title;

	[SerializeField]
	private Text _description;

	[SerializeField]
	private Button _okBtn;

	[SerializeField]
	private BaseButton _closeBtn;

	private System.Action _confirmCallback;
	private System.Action _cancelCallback;
	private System.Action _closeCallback;

	public override void Load (params object[] options)
	{
		base.Load ();

		// options needs at least three entries, each an Action or null; any other type throws
		// InvalidCastException.
		_closeCallback = (System.Action)options[0];

		_confirmCallback = (System.Action)options[1];
		_cancelCallback = (System.Action)options[2];

		if (_closeCallback != null)
			OnCloseDone += _closeCallback;

		_okBtn.onClick.AddListener (() => {
			AudioManager.Instance.PlaySound("UI/confirm", false, 0.05f);
			// Confirm is attached only on OK, after the close callback added in Load, so it runs
			// second when OnCloseDone fires.
			if (_confirmCallback != null)
				this.OnCloseDone += _confirmCallback;

			this.Close();
		});

		_closeBtn.AddListener (() => {
			if (_cancelCallback != null)
				this.OnCloseDone += _cancelCallback;
			
			this.Close ();
		});

		_title.text = Localization.Instance.locale.UI.alerts.soft.title;
		_description.text = Localization.Instance.locale.UI.alerts.soft.description;
		_okBtn.GetComponentInChildren<Text>().text = Localization.Instance.locale.UI.alerts.soft.button;
	}
}
