using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Alert with given texts and one button. The close callback always runs after closing; the
/// confirm callback follows the button, the cancel callback the close button.
/// </summary>
public class InfoAlertWindow : BaseWindow
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _description;
	[SerializeField] private Button _okBtn;
	[SerializeField] private Text _okBtnText;
	[SerializeField] private BaseButton _closeBtn;

	/// <summary>
	/// options: close, confirm, cancel (Actions, each may be null), title, description, button text.
	/// </summary>
	public override void Load(params object[] options)
	{
		base.Load();

		Action closeCallback = (Action)options[0];
		Action confirmCallback = (Action)options[1];
		Action cancelCallback = (Action)options[2];

		if (closeCallback != null)
		{
			OnCloseDone += closeCallback;
		}

		_title.text = (string)options[3];
		_description.text = (string)options[4];
		_okBtnText.text = (string)options[5];

		_okBtn.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySound("UI/confirm", false, 0.05f);
			if (confirmCallback != null)
			{
				OnCloseDone += confirmCallback;
			}
			Close();
		});

		_closeBtn.AddListener(() =>
		{
			if (cancelCallback != null)
			{
				OnCloseDone += cancelCallback;
			}
			Close();
		});
	}
}
