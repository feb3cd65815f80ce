using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reward of a finished house design: the hard coins it dropped.
/// </summary>
public class HouseEndWindow : BaseWindow
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _text;
	[SerializeField] private Text _hardCount;
	[SerializeField] private Button _takeBtn;
	[SerializeField] private Text _takeBtnText;

	/// <summary>
	/// options: hard coins dropped (int), Action run after closing (may be null).
	/// </summary>
	public override void Load(params object[] options)
	{
		base.Load();

		int hardDropCount = (int)options[0];
		Action callback = (Action)options[1];
		if (callback != null)
		{
			OnCloseDone += callback;
		}

		LocaleLibrary.UILocale.DesignLocale.FinishRewardLocale locale = Localization.Instance.locale.UI.design.finishReward;
		_title.text = locale.title;
		_text.text = locale.text;
		_takeBtnText.text = locale.button;

		_hardCount.text = hardDropCount.ToString();
		_hardCount.gameObject.SetActive(hardDropCount > 0);

		_takeBtn.onClick.AddListener(Close);
	}
}
