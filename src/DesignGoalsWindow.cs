using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The design plan of the current house: one row per goal, marked done or not, and the star goal.
/// </summary>
public class DesignGoalsWindow : BaseWindow
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _subTitle;
	[SerializeField] private Text _starGoal;
	[SerializeField] private Text _goalItemPrefab;
	[SerializeField] private RectTransform _goalsContainer;
	[SerializeField] private Color _goalDoneColor = Color.green;
	[SerializeField] private BaseButton _closeBtn;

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

		LocaleLibrary.UILocale.DesignLocale.PlanLocale locale = Localization.Instance.locale.UI.design.plan;
		_title.text = locale.title;
		_subTitle.text = locale.subTitle;

		PlayerModel player = Main.Instance.player;
		HouseLibItem house = HouseLibrary.Instance.GetItem(player.GetHouse().id);
		_starGoal.text = locale.starGoal + " " + player.GetSoftNetWorth() + "/" + house.stars;

		if (house.need != null)
		{
			foreach (HouseLibItem.DesignGoalData goal in house.need)
			{
				Text item = Instantiate(_goalItemPrefab, _goalsContainer);
				item.text = goal.title;
				if (goal.needs.Check(player))
				{
					item.color = _goalDoneColor;
				}
			}
		}

		_closeBtn.AddListener(Close);
	}
}
