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
	[SerializeField] private RectTransform _peopleContainer;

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

		Main.Instance.houseImageController.GetPeopleForStartWindow(OnPeopleLoaded);
	}

	/// <summary>
	/// The people are a fresh instance this window owns. They may come after the window has gone,
	/// or as null when the house has no picture bundle.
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
	}
}
