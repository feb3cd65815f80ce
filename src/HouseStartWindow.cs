using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Introduces a new house; the callback runs once the window has closed.
/// </summary>
public class HouseStartWindow : BaseWindow
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _description;
	[SerializeField] private Button _startBtn;
	[SerializeField] private Text _startBtnText;

	/// <summary>
	/// options[0]: Action run after closing, may be null.
	/// </summary>
	public override void Load(params object[] options)
	{
		base.Load();

		Action callback = (Action)options[0];
		if (callback != null)
		{
			OnCloseDone += callback;
		}

		LocaleLibrary.UILocale.DesignLocale.StartLocale locale = Localization.Instance.locale.UI.design.start;
		_title.text = locale.title;
		_description.text = locale.description;
		_startBtnText.text = locale.button;

		_startBtn.onClick.AddListener(Close);
	}
}
