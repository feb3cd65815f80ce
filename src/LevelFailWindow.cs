using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level lost: how far the goals got; the callback runs once the window has closed.
/// </summary>
public class LevelFailWindow : BaseWindow
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _conditionsTF;
	[SerializeField] private Text _progressTF;
	[SerializeField] private Button _okBtn;
	[SerializeField] private Text _okBtnText;

	/// <summary>
	/// options: the LevelData that failed, Action run after closing (may be null).
	/// </summary>
	public override void Load(params object[] options)
	{
		base.Load();

		LevelData level = (LevelData)options[0];
		Action callback = (Action)options[1];
		if (callback != null)
		{
			OnCloseDone += callback;
		}

		LocaleLibrary.UILocale.LevelLocale locale = Localization.Instance.locale.UI.level;
		_title.text = locale.fail.title;
		_conditionsTF.text = locale.conditions;
		_progressTF.text = Mathf.RoundToInt(level.conditionManager.CompletePercentage * 100f) + "%";
		_okBtnText.text = Localization.Instance.locale.UI.alerts.ok;

		_okBtn.onClick.AddListener(Close);
	}
}
