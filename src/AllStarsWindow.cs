using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when every star of the house is earned: what the player now has against the house total.
/// </summary>
public class AllStarsWindow : BaseWindow
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _description;
	[SerializeField] private Text _result;
	[SerializeField] private Button _okBtn;
	[SerializeField] private Text _okBtnText;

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

		LocaleLibrary.UILocale.DesignLocale.AllStarsLocale locale = Localization.Instance.locale.UI.design.allStars;
		_title.text = locale.title;
		_description.text = locale.description;

		HouseLibItem house = HouseLibrary.Instance.GetItem(Main.Instance.player.GetHouse().id);
		_result.text = locale.result + " " + Main.Instance.player.GetSoftNetWorth() + "/" + house.stars;

		_okBtnText.text = Localization.Instance.locale.UI.alerts.ok;
		_okBtn.onClick.AddListener(Close);
	}
}
