using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The design plan of the current house: one row per goal, marked done or not, and the star goal,
/// with the house's people and, the first time, the house's design plan dialogue.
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
	[SerializeField] private RectTransform _peopleContainer;
	[SerializeField] private Vector2 _leftBubblePosition;
	[SerializeField] private Vector2 _rightBubblePosition;

	private bool _isDialogueShowing;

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

		Main.Instance.houseImageController.GetPeopleForGoalsWindow(OnPeopleLoaded);

		// The house's design plan dialogue plays the first time its plan is opened.
		if (player.NeedShowDialogueForCurrentHouse)
		{
			_isDialogueShowing = true;
			Main.Instance.helperController.OnDesignPlanDialogueFinished += OnDesignPlanDialogueFinished;
			Main.Instance.helperController.ShowCurrentHouseDesignPlanDialogue(_peopleContainer, _leftBubblePosition, _rightBubblePosition);
		}
	}

	/// <summary>
	/// Closing stops a dialogue still running; it then counts as shown.
	/// </summary>
	public override void Close()
	{
		if (_isDialogueShowing)
		{
			Main.Instance.helperController.StopDialogue();
		}

		base.Close();
	}

	private void OnDesignPlanDialogueFinished()
	{
		_isDialogueShowing = false;
		Main.Instance.helperController.OnDesignPlanDialogueFinished -= OnDesignPlanDialogueFinished;
		Main.Instance.player.SaveDialogueForCurrentHouse();
	}

	/// <summary>
	/// The people are a fresh instance this window owns; they go under the dialogue bubbles. They
	/// may come after the window has gone, or as null when the house has no picture bundle.
	/// </summary>
	private void OnPeopleLoaded(GameObject people)
	{
		if (people == null)
		{
			return;
		}

		if (this == null)
		{
			Destroy(people);
			return;
		}

		people.transform.SetParent(_peopleContainer, false);
		people.transform.SetAsFirstSibling();
	}
}
