using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the currencies a drop gave; a currency with nothing in it is hidden.
/// </summary>
public class DropAlertWindow : BaseWindow
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _description;
	[SerializeField] private Text _softCount;
	[SerializeField] private Text _hardCount;
	[SerializeField] private Button _takeBtn;
	[SerializeField] private Text _takeBtnText;

	/// <summary>
	/// options: Drops, Action run after closing (may be null).
	/// </summary>
	public override void Load(params object[] options)
	{
		base.Load();

		Drops drops = (Drops)options[0];
		Action callback = (Action)options[1];
		if (callback != null)
		{
			OnCloseDone += callback;
		}

		LocaleLibrary.UILocale.AlertsLocale.DropLocale locale = Localization.Instance.locale.UI.alerts.drop;
		_title.text = locale.title;
		_description.text = locale.description;
		_takeBtnText.text = locale.take;

		_softCount.text = drops.currency.soft.ToString();
		_softCount.gameObject.SetActive(drops.currency.soft > 0);
		_hardCount.text = drops.currency.hard.ToString();
		_hardCount.gameObject.SetActive(drops.currency.hard > 0);

		_takeBtn.onClick.AddListener(Close);
	}
}
