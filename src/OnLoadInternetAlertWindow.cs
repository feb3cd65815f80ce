using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fatal "no connection" dialog of the loading screen. It may come up before the controllers and
/// the windows manager exist, so it is a plain component: its only button runs the exit action.
/// </summary>
public class OnLoadInternetAlertWindow : MonoBehaviour
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _description;
	[SerializeField] private Button _exitBtn;

	private Action _exitCallback;

	/// <summary>
	/// options[0]: the Action run by the button. The texts come from the locale once it is loaded;
	/// before that the prefab's own texts stay.
	/// </summary>
	public void Load(object[] options)
	{
		_exitCallback = (Action)options[0];

		LocaleLibrary.UILocale.AlertsLocale.InternetProblemsLocale locale = Localization.Instance.locale.UI.alerts.internetProblems;
		if (!string.IsNullOrEmpty(locale.onLoadDescription))
		{
			_title.text = locale.title;
			_description.text = locale.onLoadDescription;
		}

		_exitBtn.onClick.RemoveAllListeners();
		_exitBtn.onClick.AddListener(OnExitClick);
	}

	private void OnExitClick()
	{
		if (_exitCallback != null)
		{
			_exitCallback();
		}
	}
}
